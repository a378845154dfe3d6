// Stand-in for the Unity engine: objects, game objects, components, behaviours and their messages, transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static readonly List<Object> _toDestroy = new List<Object>();
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
        internal string _name = "";
        internal bool _dying, _destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !Dead(o);

        /// <summary>
        /// Compares references only, so a destroyed object's Equals(null) is false here, while
        /// Unity's Equals treats a destroyed object as equal to null, as == does.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        public static void Destroy(Object obj)
        {
            if (Dead(obj))
            {
                return;
            }
            obj._dying = true;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.Tree())
                {
                    g._dying = true;
                }
            }
            _toDestroy.Add(obj);
        }

        internal static void DestroyPending()
        {
            for (int i = 0; i < _toDestroy.Count; i++)
            {
                DestroyNow(_toDestroy[i]);
            }
            _toDestroy.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = go.Tree();
                tree.ForEach(g => g._dying = true);
                foreach (GameObject g in tree)
                {
                    g._components.ForEach(c => c._dying = true);
                }
                var behaviours = tree.SelectMany(g => g._components).OfType<MonoBehaviour>().ToList();
                behaviours.ForEach(b => b.Refresh());
                behaviours.Where(b => b._awoken).ToList().ForEach(b => b.Send("OnDestroy"));
                go.transform.Link(null);
                foreach (GameObject g in tree)
                {
                    g._destroyed = true;
                    GameObject._all.Remove(g);
                    g._components.ForEach(c => Forget(c));
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c._dying = true;
                if (c is MonoBehaviour b)
                {
                    b.Refresh();
                    if (b._awoken)
                    {
                        b.Send("OnDestroy");
                    }
                }
                c.gameObject._components.Remove(c);
                Forget(c);
            }
            else
            {
                // A Transform reaches this branch and is only flagged destroyed while it stays on
                // its game object; Unity refuses to destroy a Transform and logs an error instead.
                obj._destroyed = true;
            }
        }

        static void Forget(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour b)
            {
                MonoBehaviour._all.Remove(b);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // An object anywhere in a hierarchy moves its whole root to DontDestroyOnLoad here;
            // Unity applies DontDestroyOnLoad only to root game objects or their components and
            // warns for others.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.transform.Root.gameObject._scene = "DontDestroyOnLoad";
        }

        public static T FindObjectOfType<T>() where T : Object => Find<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Find<T>().ToArray();

        /// <summary>
        /// Searches only components, inactive and disabled ones included, and so never returns game
        /// objects or scriptable objects; Unity's FindObjectOfType and FindObjectsOfType skip
        /// inactive game objects by default.
        /// </summary>
        static IEnumerable<T> Find<T>() =>
            GameObject._all.Where(g => g.SceneName != null).SelectMany(g => g._components.OfType<T>()).ToList();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, map);
            clone._name += "(Clone)";
            clone.transform.Link(parent);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map, true);
                }
            }
            clone.Refresh();
            return (T)map[original];
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source._name);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            Transform from = source.transform;
            if (from is RectTransform r)
            {
                ((RectTransform)go.Add(typeof(RectTransform), false)).sizeDelta = r.sizeDelta;
            }
            Transform to = go.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.rotation = from.rotation;
            map[source] = go;
            map[from] = to;
            foreach (Component c in source._components.Skip(1))
            {
                map[c] = go.Add(c.GetType(), false);
            }
            foreach (Transform child in from._children)
            {
                Clone(child.gameObject, map).transform.Link(to);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool component)
        {
            Type type = from.GetType();
            if (!_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
                {
                    if (t != typeof(MonoBehaviour))
                    {
                        list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                    }
                }
                _fields[type] = fields = list.ToArray();
            }
            foreach (FieldInfo f in fields)
            {
                // Every instance field, private ones included, is copied whether or not it is
                // serialized; Unity's Instantiate copies only serialized fields and leaves the
                // others at their defaults.
                object value = f.GetValue(from);
                if (Copyable(value))
                {
                    f.SetValue(to, Map(value, map));
                }
                else if (!component)
                {
                    f.SetValue(to, value);
                }
            }
        }

        static bool Plain(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly;

        static bool Copyable(object v) => v == null || v is Object || v is string || v is UnityEventBase || v is Array
            || v.GetType().IsValueType || v is IList && v.GetType().IsGenericType || Plain(v.GetType());

        static object Map(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case UnityEventBase e:
                    // A cloned UnityEvent starts with no listeners here; Unity copies its
                    // persistent listeners into the clone.
                    return Activator.CreateInstance(e.GetType());
                case Array a:
                    Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        array.SetValue(Map(a.GetValue(i), map), i);
                    }
                    return array;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in l)
                    {
                        list.Add(Map(item, map));
                    }
                    return list;
            }
            if (!Plain(v.GetType()))
            {
                return v;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
            CopyFields(v, copy, map, false);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal string _scene;

        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            _scene = SceneManager.Current;
            _all.Add(this);
            _components.Add(new Transform { _gameObject = this });
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                Add(t, true);
            }
        }

        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name) { _scene = null };
        }

        public GameObject gameObject => this;

        public Transform transform => (Transform)_components[0];

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);

        public Scene scene => new Scene(SceneName);

        internal string SceneName => transform.Root.gameObject._scene;

        internal bool Live => !_dying && SceneName != null && SceneName != SceneManager._building;

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Refresh();
            }
        }

        internal void Refresh()
        {
            foreach (MonoBehaviour b in Tree().SelectMany(g => g._components).OfType<MonoBehaviour>().ToList())
            {
                b.Refresh();
            }
        }

        internal List<GameObject> Tree()
        {
            var list = new List<GameObject> { this };
            for (int i = 0; i < list.Count; i++)
            {
                list.AddRange(list[i].transform._children.Select(t => t.gameObject));
            }
            return list;
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T), true);

        internal Component Add(Type type, bool wake)
        {
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    transform.Become(new RectTransform { _gameObject = this });
                }
                return transform;
            }
            if (type.Namespace == "UnityEngine.UI")
            {
                Add(typeof(RectTransform), false);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (c is MonoBehaviour b)
            {
                MonoBehaviour._all.Add(b);
                if (wake)
                {
                    b.Refresh();
                }
            }
            return c;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        /// <summary>
        /// A tag that is not defined just finds nothing and gives null in this stub, unlike Unity,
        /// which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            _all.FirstOrDefault(g => g.tag == tag && g.SceneName != null && g.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject.transform;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>
        /// Inactive children are included here; Unity's GetComponentInChildren and
        /// GetComponentsInChildren without arguments skip inactive game objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => _gameObject.Tree().SelectMany(g => g._components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t._parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> _all = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool _awoken, _on, _started;

        internal bool Running => _on && !_dying && !gameObject._dying;

        internal void Refresh()
        {
            bool active = !_dying && gameObject.Live && gameObject.activeInHierarchy;
            if (active && !_awoken)
            {
                _awoken = true;
                Send("Awake");
                active = !_dying && gameObject.Live && gameObject.activeInHierarchy;
            }
            bool on = active && _enabled;
            if (on != _on)
            {
                _on = on;
                Send(on ? "OnEnable" : "OnDisable");
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        internal void Send(string message)
        {
            Type type = GetType();
            if (!_messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                _messages[(type, message)] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                if (method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
        }

        /// <summary>
        /// On an inactive or unloaded object this returns null silently; Unity also returns null
        /// but logs an error saying the coroutine could not be started.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return gameObject.Live && gameObject.activeInHierarchy ? new Coroutine(this, routine) : null;
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine._all.Where(c => c._owner == this).ToList())
            {
                c.Stop();
            }
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Builds the object with its constructor only and sends no Awake or OnEnable, which Unity
        /// sends to a ScriptableObject made by CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 position
        {
            // World position here only scales by the parents' scales and ignores their rotation,
            // and rotation is stored on its own; in Unity, position also turns with each parent's
            // rotation, and rotation is composed with the parent's.
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set { localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
        }

        internal Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        internal Transform Root => _parent == null ? this : _parent.Root;

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 position = this.position, scale = lossyScale;
            Link(parent);
            if (worldPositionStays)
            {
                this.position = position;
                localScale = parent == null ? scale : Divide(scale, parent.lossyScale);
            }
            gameObject.Refresh();
        }

        internal void Link(Transform parent)
        {
            string scene = gameObject.SceneName;
            _parent?._children.Remove(this);
            _parent = parent;
            if (parent == null)
            {
                gameObject._scene = scene;
            }
            else
            {
                parent._children.Add(this);
            }
        }

        internal void Become(Transform t)
        {
            t.localPosition = localPosition;
            t.localScale = localScale;
            t.rotation = rotation;
            t._parent = _parent;
            t._children = _children;
            _children.ForEach(c => c._parent = t);
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = t;
            }
            gameObject._components[0] = t;
            _destroyed = true;
        }

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

        public void SetAsFirstSibling()
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Insert(0, this);
            }
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        /// <summary>
        /// Always centred on the transform, as with a pivot of (0.5, 0.5); Unity places the rect by
        /// the pivot and sizes it from the anchors as well as from sizeDelta.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
