/*
 * Drives the game as a scripted player. Start loads remote settings, registers the code-built
 * scenes and opens Splash. Every other call acts on the live scene and then advances time by whole
 * frames at Fps through PlayerLoop.Step. Find, Get, Tap, Choose and Type locate objects by name
 * prefix among active objects that Hidden does not rule out, and Screen reads visible Text back
 * the same way, so a caller acts, steps and then checks the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    public const int Fps = 60;
    public static readonly Vector3 Center = new Vector3(540, 960, 0);

    public static void Start()
    {
        RemoteSettings.Load(Path.Combine(AppContext.BaseDirectory, "RemoteSettings.txt"));
        Scenes.Register();
        SceneManager.LoadScene("Splash");
        Step();
    }

    public static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Step(1f / Fps);
        }
    }

    /// <summary>
    /// Rounds to whole frames: 0.5 s gives 30 frames, 0.01 s gives 0.6 and so 1 frame, and 0.005 s
    /// gives 0.3 and so no frame at all.
    /// </summary>
    public static void Wait(float seconds)
    {
        Step(Mathf.RoundToInt(seconds * Fps));
    }

    public static GameObject Find(string name)
    {
        // An exact name sorts ahead of longer names with the same prefix, because false orders
        // before true: with "Play" and "Play Level1" both visible, "Play" wins. Returns null when
        // nothing matches.
        return Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(name) && t.gameObject.activeInHierarchy && !Hidden(t))
            .OrderBy(t => t.name != name).Select(t => t.gameObject).FirstOrDefault();
    }

    public static bool Hidden(Transform t)
    {
        // Compares the world position with Center's components, so x beyond ±540 or y beyond ±960
        // counts as off screen. A CanvasGroup at alpha exactly 0 on the object or any ancestor
        // also hides it.
        var p = t.position;
        return Mathf.Abs(p.x) > Center.x || Mathf.Abs(p.y) > Center.y || Groups(t).Any(g => g.alpha == 0);
    }

    static IEnumerable<CanvasGroup> Groups(Transform t)
    {
        // Walks from the transform itself up to the root, yielding every CanvasGroup on the way.
        for (; t != null; t = t.parent)
        {
            var group = t.GetComponent<CanvasGroup>();
            if (group != null)
            {
                yield return group;
            }
        }
    }

    public static bool Tap(string name)
    {
        var go = Find(name);
        // A match may be a label inside a button, so this climbs to the nearest ancestor that has
        // a Button or any event-system handler. False means no such object was found.
        while (go != null && go.GetComponent<Button>() == null && !go.GetComponents<MonoBehaviour>().Any(b => b is IEventSystemHandler))
        {
            go = go.transform.parent != null ? go.transform.parent.gameObject : null;
        }
        if (go == null)
        {
            return false;
        }
        var data = new PointerEventData(EventSystem.current);
        var handlers = go.GetComponents<MonoBehaviour>();
        // The pointer is held down at Center for five frames between the down calls and the up and
        // click calls.
        Input.SetMouse(true, Center);
        foreach (var h in handlers.OfType<IPointerDownHandler>())
        {
            h.OnPointerDown(data);
        }
        Step(5);
        Input.SetMouse(false, Center);
        foreach (var h in handlers.OfType<IPointerUpHandler>())
        {
            h.OnPointerUp(data);
        }
        foreach (var h in handlers.OfType<IPointerClickHandler>())
        {
            h.OnPointerClick(data);
        }
        var button = go.GetComponent<Button>();
        // onClick fires only if the button is interactable and every CanvasGroup from the button
        // up to the root allows interaction.
        if (button != null && button.interactable && Groups(go.transform).All(g => g.interactable))
        {
            button.onClick.Invoke();
        }
        Step(10);
        return true;
    }

    public static void Swipe(string direction)
    {
        // Any string other than up, down or left swipes right.
        var d = direction == "up" ? Vector3.up : direction == "down" ? Vector3.down : direction == "left" ? Vector3.left : Vector3.right;
        // Seven held frames at 0, 50, 100 and so on up to 300 pixels from Center, followed by a
        // release at 300.
        for (int i = 0; i <= 6; i++)
        {
            Input.SetMouse(true, Center + d * (50 * i));
            Step();
        }
        Input.SetMouse(false, Center + d * 300);
        Step(10);
    }

    public static void Back()
    {
        Input.SetKeyDown(KeyCode.Escape);
        Step(10);
    }

    public static T Get<T>(string name)
    {
        var go = Find(name);
        return go != null ? go.GetComponent<T>() : default;
    }

    public static bool Choose(string name, int n)
    {
        var dropdown = Get<Dropdown>(name);
        if (dropdown != null)
        {
            dropdown.value = n;
            Step(10);
        }
        return dropdown != null;
    }

    public static bool Type(string name, string text)
    {
        var field = Get<InputField>(name);
        if (field != null)
        {
            field.text = text;
            Step(10);
        }
        return field != null;
    }

    /// <summary>
    /// Produces one "name: text" line per enabled, active Text that Hidden does not rule out, in
    /// FindObjectsOfType order.
    /// </summary>
    public static string Screen()
    {
        var sb = new StringBuilder();
        foreach (var t in Object.FindObjectsOfType<Text>())
        {
            if (t.enabled && t.gameObject.activeInHierarchy && !Hidden(t.transform))
            {
                sb.Append(t.name).Append(": ").Append(t.text).Append('\n');
            }
        }
        return sb.ToString();
    }

    public static void Quit()
    {
        Application.Quit();
    }
}
