// Stand-in for the Unity engine, not Unity itself: a plain managed world of GameObjects and
// MonoBehaviours with the members that the game's scripts call, run frame by frame by Engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        // As in Unity, a destroyed object counts as null.
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return !a || !b ? !a && !b : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        internal Object Clone() { Object copy = (Object)MemberwiseClone(); copy.m_destroyed = false; return copy; }

        public static GameObject Instantiate(GameObject original) { return Engine.Copy(original, null); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.m_kept = true;
        }

        /// <summary>
        /// The object and its children are torn down at once, with OnDisable and OnDestroy running
        /// inside this call; Unity defers destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(GameObject obj) { Engine.DestroyTree(obj); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.s_objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_kept;
        internal bool m_asset;
        public int layer;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            m_components.Add(transform);
            m_asset = Engine.s_makingAsset;
            if (!m_asset) Engine.s_objects.Add(this);
        }

        public bool activeSelf { get { return m_active; } }

        public bool activeInHierarchy
        {
            get { return m_active && !m_asset && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T));
            component.gameObject = this;
            m_components.Add(component);
            if (!Engine.s_building && activeInHierarchy && component is MonoBehaviour mb) Engine.Wake(mb);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
                if (c is T found) return found;
            return default(T);
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (!Engine.s_building && was != activeInHierarchy) Engine.Activate(transform, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.m_components)
                if (c is T item) found.Add(item);
            foreach (Transform child in t.m_children) Collect(child, includeInactive, found);
        }
    }

    public class Transform : Component
    {
        Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (m_parent != null) m_parent.m_children.Remove(this);
                m_parent = value;
                if (value != null) value.m_children.Add(this);
            }
        }

        public int childCount { get { return m_children.Count; } }
        public Transform GetChild(int index) { return m_children[index]; }

        public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition); }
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
                if (this is MonoBehaviour mb && mb.m_awake && gameObject.activeInHierarchy) Engine.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awake;
        internal bool m_started;

        /// <summary>
        /// Returns nothing here; Unity's StartCoroutine returns a Coroutine that can be yielded on
        /// or passed to StopCoroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) { Engine.Run(this, routine, null); }

        public void StartCoroutine(string methodName)
        {
            Engine.Run(this, (IEnumerator)Engine.Method(GetType(), methodName, Type.EmptyTypes).Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) { Engine.Stop(this, methodName); }

        // Calls the parameterless method of that name after time seconds of scaled time.
        public void Invoke(string methodName, float time) { Engine.Later(this, methodName, time); }
    }

    public sealed class HideInInspectorAttribute : Attribute { }

    public sealed class WaitForEndOfFrame { }
}
