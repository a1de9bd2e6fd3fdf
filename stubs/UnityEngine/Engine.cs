// Stand-in for the Unity player loop, not part of Unity's own API: the start and the tests use it
// to say what each scene holds, run frames, feed input, pause, quit and reset the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        // Creates the objects of the named scene, as Unity does when it loads the scene asset.
        public static Action<string> sceneBuilder;
        // Where PlayerPrefs are read at the start and written on quit and PlayerPrefs.Save; none keeps them in memory.
        public static string playerPrefsFile;
        public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static bool s_building;
        internal static bool s_makingAsset;
        internal static string s_activeScene = string.Empty;
        internal static string s_pendingScene;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public string name;
            public bool endOfFrame;
            public bool done;
            public int frame;
        }

        class Pending
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        static readonly List<Routine> s_routines = new List<Routine>();
        static readonly List<Pending> s_invokes = new List<Pending>();
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        static int s_frame;

        public static void Start(string firstScene)
        {
            PlayerPrefs.Load();
            LoadNow(firstScene);
        }

        // A prefab or other asset: kept out of the world until Instantiate copies it.
        public static GameObject Asset(string name)
        {
            s_makingAsset = true;
            try { return new GameObject(name); }
            finally { s_makingAsset = false; }
        }

        // The pointer of the next frame: a press, a release, or neither.
        public static void SetInput(Vector3 position, bool down, bool up)
        {
            Input.s_position = position;
            Input.s_down = down;
            Input.s_up = up;
        }

        public static void Frame(float dt)
        {
            s_frame++;
            Time.Advance(dt);
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_started && Live(mb)) { mb.m_started = true; Call(mb, "Start"); }
            // FixedUpdate runs exactly once each frame here, after Start, whatever dt is; Unity
            // runs it on its fixed timestep, so zero or several times in one frame.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_started && Live(mb)) Call(mb, "FixedUpdate");
            // LateUpdate is never called in this stub, unlike Unity, which calls it after every
            // frame's Update.
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_started && Live(mb)) Call(mb, "Update");
            Resume(false);
            foreach (Pending pending in s_invokes.ToArray())
            {
                pending.time -= Time.deltaTime;
                if (pending.time > 0f) continue;
                s_invokes.Remove(pending);
                if (pending.owner) Call(pending.owner, pending.method);
            }
            Resume(true);
            Input.s_down = Input.s_up = false;
            if (s_pendingScene != null) LoadNow(s_pendingScene);
        }

        public static void Pause(bool paused)
        {
            Send("OnApplicationFocus", !paused);
            Send("OnApplicationPause", paused);
        }

        public static void Quit()
        {
            Send("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // Destroys every object, kept ones too, and clears time, input, coroutines and PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray())
                if (go.transform.parent == null) DestroyTree(go);
            s_objects.Clear();
            s_routines.Clear();
            s_invokes.Clear();
            s_pendingScene = null;
            s_activeScene = string.Empty;
            Time.Reset();
            SetInput(Vector3.zero, false, false);
            PlayerPrefs.s_values.Clear();
            SceneManager.Reset();
        }

        static void LoadNow(string name)
        {
            s_pendingScene = null;
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_kept && go.transform.parent == null) DestroyTree(go);
            s_activeScene = name;
            Time.timeSinceLevelLoad = 0f;
            Console.WriteLine("scene: " + name);
            s_building = true;
            try { sceneBuilder?.Invoke(name); }
            finally { s_building = false; }
            for (int i = 0; i < s_objects.Count; i++)
                foreach (Component c in s_objects[i].m_components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_awake && mb.gameObject.activeInHierarchy) Wake(mb);
            SceneManager.Loaded();
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awake)
            {
                mb.m_awake = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnEnable");
        }

        // The part of the tree under t whose objects are themselves active has just been shown or hidden.
        internal static void Activate(Transform t, bool active)
        {
            foreach (Component c in t.gameObject.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (active) Wake(mb);
                else if (mb.m_awake && mb.enabled) Call(mb, "OnDisable");
            }
            foreach (Transform child in t.m_children.ToArray())
                if (child.gameObject.m_active) Activate(child, active);
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
            copy.layer = original.layer;
            // A top-level copy is always active here even when the original is not, unlike Unity,
            // whose Instantiate keeps the original's active state.
            copy.m_active = parent == null || original.m_active;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.parent = parent;
            foreach (Component c in original.m_components)
            {
                if (c is Transform) continue;
                // MemberwiseClone copies each field as it is, so reference fields such as a
                // Renderer's Material still point at the original's; Unity's Instantiate points
                // links inside the copied tree at the copies.
                Component clone = (Component)c.Clone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour mb) mb.m_awake = mb.m_started = false;
                copy.m_components.Add(clone);
            }
            foreach (Transform child in original.transform.m_children) Copy(child.gameObject, copy.transform);
            if (parent == null && !s_building) Activate(copy.transform, true);
            return copy;
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour mb && mb.m_awake)
                {
                    if (mb.enabled && go.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.m_destroyed = true;
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects)
                foreach (Component c in go.m_components)
                    if (c is MonoBehaviour mb && mb.m_awake) list.Add(mb);
            return list;
        }

        static bool Live(MonoBehaviour mb) { return mb && mb.enabled && mb.gameObject.activeInHierarchy; }

        static void Send(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (mb) Call(mb, method, args);
        }

        internal static MethodInfo Method(Type type, string name, Type[] parameters)
        {
            string key = type.FullName + "." + name + "/" + parameters.Length;
            if (s_methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, flags, null, parameters, null);
            return s_methods[key] = found;
        }

        internal static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            Type[] types = Array.ConvertAll(args, a => a.GetType());
            // DoNotWrapExceptions lets an exception from a message leave the frame unfinished,
            // unlike Unity, which logs it and goes on with the other scripts.
            Method(mb.GetType(), name, types)?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps, string name)
        {
            Routine routine = new Routine { owner = owner, steps = steps, name = name };
            Step(routine);
            if (!routine.done) s_routines.Add(routine);
        }

        internal static void Stop(MonoBehaviour owner, string name)
        {
            foreach (Routine routine in s_routines)
                if (routine.owner == owner && routine.name == name) routine.done = true;
        }

        internal static void Later(MonoBehaviour owner, string method, float time)
        {
            s_invokes.Add(new Pending { owner = owner, method = method, time = time });
        }

        // A coroutine runs on while its object is active: `yield return null` resumes after the next
        // frame's Update, `new WaitForEndOfFrame()` at the end of the frame.
        static void Step(Routine routine)
        {
            if (!routine.owner || !routine.owner.gameObject.activeInHierarchy || !routine.steps.MoveNext())
            {
                routine.done = true;
                return;
            }
            routine.endOfFrame = routine.steps.Current is WaitForEndOfFrame;
            routine.frame = s_frame;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Routine routine in s_routines.ToArray())
                if (!routine.done && routine.endOfFrame == endOfFrame && (endOfFrame || routine.frame < s_frame)) Step(routine);
            s_routines.RemoveAll(r => r.done);
        }
    }
}
