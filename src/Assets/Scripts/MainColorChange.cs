/*
 * Tints a Text, or failing that an Image, on this object with the color that GameManager lists for
 * its MenuColor. UpdateColor reads the current colors and runs again on GameManager's
 * color-updated event. ResetColor applies the initial colors instead.
 */
using UnityEngine;
using UnityEngine.UI;

using Sirenix.OdinInspector;

public class MainColorChange : MonoBehaviour
{
    public MenuColor color;


    void Start()
    {
        GameManager.Instance.OnColorUpdated += UpdateColor;
        UpdateColor();
    }

    [ButtonGroup("df", 0)]
    public void UpdateColor()
    {
        // Stays transparent black, all zero, when no entry matches the element.
        Color colorToChange = new Color();
        GameManager gm = FindObjectOfType<GameManager>();
        foreach (var c in gm.menuColors)
        {
            if (c.menuElement == color)
            {
                colorToChange = c.elementColor;
                // Only the first matching entry is used.
                break;
            }
        }

        // Text is checked first, so on an object with both, only the Text is tinted.
        if (GetComponent<Text>() != null)
        {
            GetComponent<Text>().color = colorToChange;
        }
        else if (GetComponent<Image>() != null)
        {
            GetComponent<Image>().color = colorToChange;
        }
    }

    [ButtonGroup("df", 0)]
    public void ResetColor()
    {
        Color colorToChange = new Color();
        GameManager gm = FindObjectOfType<GameManager>();
        foreach (var c in gm.initialMenuColors)
        {
            if (c.menuElement == color)
            {
                colorToChange = c.elementColor;
                break;
            }
        }

        if (GetComponent<Text>() != null)
        {
            GetComponent<Text>().color = colorToChange;
        }
        else if (GetComponent<Image>() != null)
        {
            GetComponent<Image>().color = colorToChange;
        }
    }
}
