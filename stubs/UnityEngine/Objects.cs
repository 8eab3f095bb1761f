// Stand-in for the Unity engine (not Unity's code): scene objects, components and their lifecycle,
// as far as the scripts in src/ and the example use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// Copies a game object (or the object of a component) with its children; references inside the
        /// copy point at the copy, as Unity's Instantiate does.
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (!(pair.Key is Component from)) continue;
                // Only public fields are copied; Unity's Instantiate also copies private
                // serialized fields.
                foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object value = field.GetValue(from);
                    if (value is UnityEventBase e) value = e.CopyFor(map);
                    else if (value != null && map.TryGetValue(value, out object mapped)) value = mapped;
                    field.SetValue(pair.Value, value);
                }
            }
            copy.SetActive(source.activeSelf);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name);
            copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.Components)
            {
                if (c is Transform) continue;
                map[c] = copy.AddComponent(c.GetType());
            }
            for (int i = 0; i < source.transform.childCount; i++)
            {
                GameObject child = CopyTree(source.transform.GetChild(i).gameObject, map);
                child.transform.SetParent(copy.transform);
                child.Active = source.transform.GetChild(i).gameObject.activeSelf;
            }
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Only game objects are destroyed, at once and without OnDestroy. Unity also destroys
            // components, does so at the end of the frame and calls OnDestroy.
            if (obj is GameObject g) g.Kill();
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal bool Active = true, Live, Destroyed;

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, whereas Unity gives a plain Transform unless
            // one is requested.
            AddComponent<RectTransform>();
            lock (All) All.Add(this);
            Refresh();
        }

        public Transform transform => (Transform)Components[0];
        public bool activeSelf => Active;
        public bool activeInHierarchy => Active && !Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            Active = value;
            Refresh();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            // public List and array fields are never null, as after Unity's serializer
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.GetValue(c) == null && typeof(IList).IsAssignableFrom(f.FieldType))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
            }
            Components.Add(c);
            if (Live && c is MonoBehaviour m) m.Enable();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        /// Sends Awake/OnEnable or OnDisable where this object and its children became active or inactive.
        internal void Refresh()
        {
            bool on = activeInHierarchy;
            if (on != Live)
            {
                Live = on;
                foreach (Component c in Components.ToArray())
                {
                    if (!(c is MonoBehaviour m)) continue;
                    if (on) m.Enable();
                    else m.Call("OnDisable");
                }
            }
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.Refresh();
        }

        internal void Kill()
        {
            transform.SetParent(null);
            Destroyed = true;
            Refresh();
            lock (All) All.Remove(this);
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.Kill();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field here, so changing it calls no OnEnable or OnDisable, unlike
        /// Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken, Started;

        public void Invoke(string methodName, float time) => Engine.Schedule(this, methodName, Time.time + time);

        internal void Enable()
        {
            if (!Awoken)
            {
                Awoken = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        /// Calls a lifecycle or invoked method by name, private too; an exception is logged and the program goes on.
        internal void Call(string method)
        {
            MethodInfo m = null;
            for (Type t = GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, Type.EmptyTypes);
            try
            {
                m?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        Transform _Parent;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent { get => _Parent; set => SetParent(value); }
        public int childCount => Children.Count;
        public Transform GetChild(int index) => Children[index];

        public void SetParent(Transform p)
        {
            _Parent?.Children.Remove(this);
            _Parent = p;
            p?.Children.Add(this);
            gameObject.Refresh();
        }
    }

    /// Anchors and offsets relative to the parent; the root is the screen, origin bottom-left, pivot at the bottom-left corner.
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0, 0), anchorMax = new Vector2(1, 1), offsetMin, offsetMax;

        internal Rect ScreenRect
        {
            get
            {
                Rect p = parent is RectTransform r ? r.ScreenRect : new Rect(0, 0, Screen.width, Screen.height);
                float x0 = p.x + p.width * anchorMin.x + offsetMin.x, y0 = p.y + p.height * anchorMin.y + offsetMin.y;
                return new Rect(x0, y0, p.x + p.width * anchorMax.x + offsetMax.x - x0, p.y + p.height * anchorMax.y + offsetMax.y - y0);
            }
        }

        public Rect rect => new Rect(0, 0, ScreenRect.width, ScreenRect.height);
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Rect r = rect.ScreenRect;
            // The camera is ignored, the result is true, and the point is measured from the rect's
            // bottom-left corner; Unity measures from the pivot.
            localPoint = new Vector2(screenPoint.x - r.x, screenPoint.y - r.y);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored, so AddComponent adds no required component, unlike Unity.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    /// The host's part of the player loop: game time, due Invokes, Start and Update.
    public static class Engine
    {
        static readonly List<(MonoBehaviour Target, string Method, float Due)> _Invokes = new List<(MonoBehaviour, string, float)>();

        static Engine()
        {
            // as in Unity, an exception on a socket callback thread is logged and the program goes on
            System.Runtime.ExceptionServices.ExceptionHandling.SetUnhandledExceptionHandler(e => { Debug.LogException(e); return true; });
        }

        internal static void Schedule(MonoBehaviour target, string method, float due)
        {
            lock (_Invokes) _Invokes.Add((target, method, due));
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<(MonoBehaviour Target, string Method, float Due)> due;
            lock (_Invokes)
            {
                due = _Invokes.FindAll(i => i.Due <= Time.time);
                _Invokes.RemoveAll(i => i.Due <= Time.time);
            }
            foreach (var i in due)
            {
                if (!i.Target.gameObject.Destroyed) i.Target.Call(i.Method);
            }
            GameObject[] all;
            lock (GameObject.All) all = GameObject.All.ToArray();
            foreach (string method in new[] { "Start", "Update" })
            {
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.Components.ToArray())
                    {
                        if (!(c is MonoBehaviour m) || !m.enabled || !g.Live) continue;
                        if (method == "Update") { if (m.Started) m.Call("Update"); }
                        else if (!m.Started)
                        {
                            m.Started = true;
                            m.Call("Start");
                        }
                    }
                }
            }
        }
    }
}
