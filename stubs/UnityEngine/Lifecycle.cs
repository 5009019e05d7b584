// Stand-in for the Unity engine: the frame loop (Engine.Step), lifecycle messages called by name, destruction, scene membership.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Host-facing entry points (not Unity API): scenes, frame stepping, prefabs.</summary>
    public static class Engine
    {
        /// <summary>Number of frames stepped so far.</summary>
        public static int Frame { get; private set; }

        /// <summary>Registers the builder that creates the objects of a scene; SceneManager.LoadScene(name) calls it.</summary>
        public static void RegisterScene(string name, Action build) { SceneManagement.SceneManager.Register(name, build); }

        /// <summary>Makes a GameObject that stands for a prefab asset: outside every scene, no lifecycle calls, survives scene loads.</summary>
        public static GameObject CreatePrefab(string name) { return new GameObject(name, -1); }

        /// <summary>Runs one frame of the game.</summary>
        public static void Step(float deltaTime)
        {
            Frame++;
            Time.deltaTime = deltaTime;
            Time.m_Time += deltaTime;
            Input.BeginFrame();
            try
            {
                SceneManagement.SceneManager.LoadPending();
                // In this frame, Lifecycle calls Start and Update but never FixedUpdate or
                // LateUpdate, both of which Unity's frame loop also runs.
                Lifecycle.RunStarts();
                Lifecycle.RunUpdates();
                Coroutines.RunFrame();
                Coroutines.RunEndOfFrame();
                Lifecycle.RunDestroys();
                SceneManagement.SceneManager.LoadPending();
                Lifecycle.Compact();
            }
            finally { Input.EndFrame(); }
        }
    }

    internal static class Lifecycle
    {
        internal static int ActiveSceneId = 1;
        internal static int Suspended;          // >0 while Instantiate builds a copy: no lifecycle calls
        internal static bool Holding;           // true while a scene builder runs: Awake/OnEnable are held back
        static readonly List<MonoBehaviour> s_Held = new List<MonoBehaviour>();

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly List<(Object obj, double time)> s_DelayedDestroy = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static void Register(MonoBehaviour mb) { s_Behaviours.Add(mb); }

        /// <summary>Live GameObjects that belong to a scene (not prefabs), in creation order.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_IsDestroyed && go.m_SceneId >= 0) yield return go;
        }

        internal static void SetSceneRecursive(GameObject go, int sceneId)
        {
            go.m_SceneId = sceneId;
            foreach (Transform c in go.m_Transform.m_Children) SetSceneRecursive(c.m_GameObject, sceneId);
        }

        static bool Live(MonoBehaviour mb) { return !mb.m_IsDestroyed && mb.m_GameObject.activeInHierarchy; }

        // ---- calling messages by name ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            object result;
            try { result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e, mb); return; }
            // This stub starts any message that returns IEnumerator as a coroutine, Awake
            // included; Unity does not run Awake as a coroutine.
            if (result is IEnumerator routine) mb.StartCoroutine(routine);
        }

        // ---- activation ----
        internal static void SyncTree(GameObject go)
        {
            if (Suspended > 0 || go.m_IsDestroyed) return;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb) SyncBehaviour(mb);
            foreach (Transform child in go.m_Transform.m_Children.ToArray()) SyncTree(child.m_GameObject);
        }

        /// <summary>Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.</summary>
        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            if (Suspended > 0 || mb.m_IsDestroyed) return;
            if (!mb.m_Awoken)
            {
                if (!Live(mb)) return;
                if (Holding) { if (!mb.m_Held) { mb.m_Held = true; s_Held.Add(mb); } return; }
                mb.m_Awoken = true;
                Call(mb, "Awake");
                if (mb.m_IsDestroyed) return;
            }
            bool live = Live(mb);
            if (live && mb.enabled && !mb.m_EnableCalled) { mb.m_EnableCalled = true; Call(mb, "OnEnable"); }
            else if ((!live || !mb.enabled) && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
            if (!Live(mb)) Coroutines.StopAll(mb);
        }

        /// <summary>Runs a scene builder with Awake/OnEnable held back, then calls them in creation order.</summary>
        internal static void RunBuilder(Action build)
        {
            Holding = true;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { Holding = false; }
            MonoBehaviour[] held = s_Held.ToArray();
            s_Held.Clear();
            foreach (MonoBehaviour mb in held) { mb.m_Held = false; SyncBehaviour(mb); }
        }

        // ---- frame phases ----
        internal static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started || !mb.m_Awoken || !mb.m_EnableCalled || !Live(mb)) continue;
                mb.m_Started = true;
                Call(mb, "Start");
            }
        }

        internal static void RunUpdates()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb.m_Started && mb.m_EnableCalled && Live(mb)) Call(mb, "Update");
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0f) { if (!s_PendingDestroy.Exists(o => ReferenceEquals(o, obj))) s_PendingDestroy.Add(obj); }
            else s_DelayedDestroy.Add((obj, Time.m_Time + t));
        }

        internal static void RunDestroys()
        {
            for (int i = 0; i < s_DelayedDestroy.Count; i++)
                if (Time.m_Time + 1e-6 >= s_DelayedDestroy[i].time)
                {
                    ScheduleDestroy(s_DelayedDestroy[i].obj, 0f);
                    s_DelayedDestroy.RemoveAt(i--);
                }
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_IsDestroyed) return;
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                CollectTree(go, tree);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_Components.ToArray())
                        if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); if (mb.m_Awoken) Call(mb, "OnDestroy"); }
                go.m_Transform.m_Parent?.m_Children.RemoveAll(t => ReferenceEquals(t, go.m_Transform));
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.m_Components) c.m_IsDestroyed = true;
                    g.m_IsDestroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    if (mb.m_EnableCalled) { mb.m_EnableCalled = false; Call(mb, "OnDisable"); }
                    Coroutines.StopAll(mb);
                    if (mb.m_Awoken) Call(mb, "OnDestroy");
                }
                comp.m_GameObject.m_Components.RemoveAll(c => ReferenceEquals(c, comp));
                comp.m_IsDestroyed = true;
            }
            else obj.m_IsDestroyed = true;
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) CollectTree(c.m_GameObject, list);
        }

        /// <summary>Destroys the root objects of the active scene (not DontDestroyOnLoad, not prefabs).</summary>
        internal static void DestroySceneObjects(int sceneId)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_IsDestroyed && go.m_SceneId == sceneId && go.m_Transform.m_Parent == null) DestroyNow(go);
            s_PendingDestroy.RemoveAll(o => o.m_IsDestroyed);
        }

        internal static IEnumerable<Collider> Colliders()
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_IsDestroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components)
                        if (c is Collider col && !c.m_IsDestroyed) yield return col;
        }

        internal static void Compact()
        {
            s_Objects.RemoveAll(o => o.m_IsDestroyed);
            s_Behaviours.RemoveAll(b => b.m_IsDestroyed);
            Coroutines.Compact();
        }
    }
}
