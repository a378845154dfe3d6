// Stand-in for the Unity engine: the player loop on a virtual clock, time, input, coroutines and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;

        /// <summary>
        /// Sends no FixedUpdate and runs no physics, both of which Unity's frame includes; Start,
        /// Update, coroutines, LateUpdate, end-of-frame coroutines and deferred destruction come in
        /// Unity's order.
        /// </summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManager.Process();
            Input.Frame();
            foreach (MonoBehaviour b in MonoBehaviour._all.ToArray())
            {
                if (b.Running && !b._started)
                {
                    b._started = true;
                    b.Send("Start");
                }
            }
            Send("Update");
            Raise(OnUpdate);
            Coroutine.Run(false);
            Send("LateUpdate");
            Raise(OnLateUpdate);
            Coroutine.Run(true);
            Object.DestroyPending();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in MonoBehaviour._all.ToArray())
            {
                if (b.Running && b._started)
                {
                    b.Send(message);
                }
            }
        }

        static void Raise(Action e)
        {
            foreach (Action a in e?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    a();
                }
                catch (Exception x)
                {
                    Console.Error.WriteLine(x);
                }
            }
        }
    }

    public static class Time
    {
        internal static double _time, _real;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float smoothDeltaTime { get; private set; }

        public static float timeScale { get; set; } = 1;

        internal static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // The step is used as given; Unity caps deltaTime at Time.maximumDeltaTime after a
            // long frame.
            deltaTime = dt * timeScale;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
            _time += deltaTime;
            _real += dt;
        }

        internal static void Reset()
        {
            _time = _real = 0;
            deltaTime = unscaledDeltaTime = smoothDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        static bool _held, _wasHeld, _setHeld;
        static KeyCode? _key, _nextKey;

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(bool held, Vector3 position)
        {
            _setHeld = held;
            mousePosition = position;
        }

        public static void SetKeyDown(KeyCode key) => _nextKey = key;

        internal static void Frame()
        {
            _wasHeld = _held;
            _held = _setHeld;
            _key = _nextKey;
            _nextKey = null;
        }

        internal static void Reset()
        {
            _held = _wasHeld = _setHeld = false;
            _key = _nextKey = null;
        }

        /// <summary>
        /// Only the left button, 0, is ever reported here, and other buttons are always false,
        /// unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _held && !_wasHeld;

        public static bool GetMouseButton(int button) => button == 0 && _held;

        public static bool GetMouseButtonUp(int button) => button == 0 && !_held && _wasHeld;

        /// <summary>
        /// Holds at most one key per frame, the last one set before the step; Unity reports every
        /// key pressed in the frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _key == key;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time._real + time - 1e-6;
        }

        public override bool keepWaiting => Time._real < _until;
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;

        public WaitWhile(Func<bool> predicate)
        {
            _predicate = predicate;
        }

        public override bool keepWaiting => _predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> _all = new List<Coroutine>();
        static int _endOfFrames;
        internal readonly MonoBehaviour _owner;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        int _frame, _endOfFrame;
        double _until;
        bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
            _all.Add(this);
            Advance();
        }

        void Advance()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Stop();
                    return;
                }
                if (_done)
                {
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _frame = Time.frameCount;
                _endOfFrame = _endOfFrames;
                _until = _wait is WaitForSeconds w ? Time._time + w._seconds - 1e-6 : 0;
                return;
            }
        }

        internal void Stop()
        {
            _done = true;
            _all.Remove(this);
        }

        internal static void Run(bool endOfFrame)
        {
            if (endOfFrame)
            {
                _endOfFrames++;
            }
            foreach (Coroutine c in _all.ToArray())
            {
                bool ready = c._wait is WaitForEndOfFrame
                    ? endOfFrame && c._endOfFrame < _endOfFrames
                    : !endOfFrame && c._frame < Time.frameCount && (c._wait is WaitForSeconds ? Time._time >= c._until
                        : c._wait is Coroutine k ? k._done : !(c._wait is AsyncOperation o) || o.isDone);
                if (ready && !c._done)
                {
                    c.Advance();
                }
            }
        }

        internal static void Reset()
        {
            _all.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode? mode, AsyncOperation op)> _pending = new List<(string, LoadSceneMode?, AsyncOperation)>();
        static readonly List<string> _loaded = new List<string>();
        static string _active;
        internal static string _building;

        internal static string Current => _building ?? _active ?? "";

        public static void Register(string sceneName, Action builder) => _builders[sceneName] = builder;

        public static void LoadScene(string sceneName) => Queue(sceneName, LoadSceneMode.Single);

        /// <summary>
        /// An unregistered scene still gets an operation here, which finishes on the next step
        /// after an error is logged; Unity returns null from LoadSceneAsync for a scene it cannot
        /// find.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Queue(sceneName, null);

        static AsyncOperation Queue(string name, LoadSceneMode? mode)
        {
            var op = new AsyncOperation();
            _pending.Add((name, mode, op));
            return op;
        }

        internal static void Process()
        {
            var pending = _pending.ToList();
            _pending.Clear();
            foreach ((string name, LoadSceneMode? mode, AsyncOperation op) in pending)
            {
                if (mode == null)
                {
                    Unload(name);
                }
                else if (!_builders.TryGetValue(name, out Action builder))
                {
                    Debug.LogError("Scene '" + name + "' is not registered");
                }
                else
                {
                    if (mode == LoadSceneMode.Single)
                    {
                        _loaded.ToList().ForEach(Unload);
                        Unload("");
                        _active = name;
                    }
                    _loaded.Add(name);
                    _active = _active ?? name;
                    _building = name;
                    try
                    {
                        builder();
                    }
                    finally
                    {
                        _building = null;
                    }
                    foreach (MonoBehaviour b in MonoBehaviour._all.Where(b => b.gameObject.SceneName == name).ToList())
                    {
                        b.Refresh();
                    }
                }
                op.isDone = true;
            }
        }

        static void Unload(string name)
        {
            foreach (GameObject g in GameObject._all.Where(g => g.transform._parent == null && g._scene == name).ToList())
            {
                Object.DestroyNow(g);
            }
            _loaded.Remove(name);
            if (_active == name)
            {
                _active = _loaded.FirstOrDefault();
            }
        }

        internal static void Reset()
        {
            _pending.Clear();
            _loaded.Clear();
            _active = null;
        }
    }
}
