// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour (headless, for this project).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool l_aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool l_bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (l_aNull || l_bNull) return l_aNull && l_bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_destroyed; }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object ShallowCopy() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }

        /// <summary>The game passes only Quaternion.identity: the copy's rotation is reset.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, position);
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (obj != null) Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            // A Transform passed here takes its whole GameObject and children with it; Unity
            // refuses to destroy a Transform and logs an error instead.
            if (obj is GameObject go) Life.DestroyTree(go);
            else if (obj is Transform tr) Life.DestroyTree(tr.gameObject);
            else if (obj is Component c) Life.DestroyComponent(c);
            else if (obj != null) obj.m_destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (!go.isLive) continue;
                if (go is T t) return t;
                foreach (Component c in go.m_components)
                    if (c is T ct) return ct;
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal string m_scene;
        Transform m_transform;

        /// <summary>
        /// This field keeps any string; in Unity, setting a tag that is not defined in the tag
        /// manager throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isAsset = Engine.BuildingAssets;
            m_scene = Engine.NewObjectScene();
            if (!m_isAsset) Engine.s_objects.Add(this);
            bool l_rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(l_rect ? new RectTransform() : new Transform());
            foreach (Type t in components)
                if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
        }

        // Used by Instantiate: a bare object with no components yet.
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_isAsset = asset;
            if (!asset) Engine.s_objects.Add(this);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            if (c is Transform t) { m_transform = t; m_components.Insert(0, t); }
            else m_components.Add(c);
        }

        public Transform transform { get { return m_transform; } }

        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get { return !m_destroyed && m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.gameObject.activeInHierarchy); }
        }

        internal bool isAsset { get { return transform.root.gameObject.m_isAsset; } }

        // Live: takes part in the lifecycle (active, in a scene, not a prefab asset).
        internal bool isLive { get { return activeInHierarchy && !isAsset; } }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Life.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type == typeof(Transform))
            {
                // A RectTransform replaces the plain Transform, keeping parent, children and values.
                if (!(m_transform is RectTransform) && type == typeof(RectTransform))
                {
                    Transform l_old = m_transform;
                    RectTransform l_rect = new RectTransform();
                    l_rect.CopyFrom(l_old);
                    m_components.Remove(l_old);
                    Attach(l_rect);
                    l_old.m_destroyed = true;
                }
                return m_transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (isLive) Life.Wake(c);
            return c;
        }

        public T GetComponent<T>() { return transform.GetComponent<T>(); }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_enabledCalled;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }
        /// <summary>
        /// This stub only has a setter; Unity's Component.tag can also be read, and it returns the
        /// GameObject's tag.
        /// </summary>
        public string tag { set { m_gameObject.tag = value; } }

        public T GetComponent<T>()
        {
            foreach (Component c in m_gameObject.m_components)
                if (c is T t && !c.m_destroyed) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> l_list = new List<T>();
            foreach (Component c in m_gameObject.m_components)
                if (c is T t && !c.m_destroyed) l_list.Add(t);
            return l_list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] l_all = GetComponentsInChildren<T>(includeInactive);
            return l_all.Length > 0 ? l_all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> l_list = new List<T>();
            Collect(transform, includeInactive, l_list);
            return l_list.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_components)
                if (c is T tc && !c.m_destroyed) list.Add(tc);
            foreach (Transform child in t.m_children) Collect(child, includeInactive, list);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_gameObject != null) Life.Refresh(m_gameObject, false);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabled && m_gameObject.isLive; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal List<Coroutine> m_coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.isLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine l_co = new Coroutine(this, routine);
            m_coroutines.Add(l_co);
            Engine.s_coroutines.Add(l_co);
            l_co.Step();
            return l_co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray()) c.Stop();
        }
    }

    // The lifecycle messages, called by reflection like the engine does.
    internal static class Life
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return;
            Type l_type = c.GetType();
            MethodInfo l_method;
            if (!s_methods.TryGetValue((l_type, message), out l_method))
            {
                for (Type t = l_type; t != null && t != typeof(MonoBehaviour) && l_method == null; t = t.BaseType)
                    l_method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(l_type, message)] = l_method;
            }
            if (l_method == null) return;
            try { l_method.Invoke(c, null); }
            catch (TargetInvocationException e) { Engine.ReportException(e.InnerException); }
        }

        // Awake and OnEnable for a component on a live object.
        internal static void Wake(Component c)
        {
            if (c.m_destroyed || !c.m_gameObject.isLive) return;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                if (c is MonoBehaviour mb) Engine.s_behaviours.Add(mb);
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.m_enabledCalled && !c.m_destroyed && c.m_gameObject.isLive)
            {
                c.m_enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Sleep(Component c, bool objectInactive)
        {
            if (c.m_enabledCalled)
            {
                c.m_enabledCalled = false;
                Send(c, "OnDisable");
            }
            if (objectInactive && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        // Brings every component under go in line with its object's activity and its own enabled flag.
        internal static void Refresh(GameObject go, bool recurse = true)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c.m_destroyed) continue;
                bool l_live = go.isLive;
                if (l_live && (!(c is Behaviour b) || b.enabled)) Wake(c);
                else if (l_live && !c.m_awoken) Wake(c);
                else Sleep(c, !l_live);
            }
            if (!recurse) return;
            foreach (Transform child in go.transform.m_children.ToArray()) Refresh(child.gameObject);
        }

        internal static void DestroyComponent(Component c)
        {
            if (c.m_destroyed) return;
            Sleep(c, true);
            if (c.m_awoken) Send(c, "OnDestroy");
            c.m_destroyed = true;
            c.m_gameObject.m_components.Remove(c);
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.m_destroyed) return;
            if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
            go.transform.m_parent = null;
            Kill(go);
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.m_children.ToArray()) Kill(child.gameObject);
            foreach (Component c in go.m_components.ToArray())
            {
                Sleep(c, true);
                if (c.m_awoken) Send(c, "OnDestroy");
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            Engine.s_objects.Remove(go);
        }
    }
}
