// Part of the engine stand-in: the object registry, component creation, destruction, scenes and the frame loop.
// The host and the tests drive the game through this class, doing the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the static list of GameObjects and does the engine's part for them. Build and
    /// LoadSceneNow hold back the waking of new scripts (Lifecycle.Refresh) until the building code
    /// returns. s_Deferring counts nested Build calls, so only the outermost one flushes, and the
    /// flush loops because waking a script can queue more. Step runs one frame's passes in a fixed
    /// order, then timed destroys, then a queued scene load. Reset clears all of this shared state.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_ToDestroy = new List<(Object, float)>();
        static readonly HashSet<GameObject> s_Kept = new HashSet<GameObject>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> s_PendingLifecycle = new List<MonoBehaviour>();
        static string s_PendingScene;
        static AsyncOperation s_PendingOp;
        static float s_FixedAccumulator;
        internal static int s_Deferring;

        /// <summary>The fixed frame step the host and the tests run at, in seconds of real time.</summary>
        public static float FrameStep = 0.02f;

        /// <summary>The project's Script Execution Order: scripts of a type listed with a higher number run later in each pass (0 unlisted).</summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        /// <summary>Destroys everything and starts time, input and the scene table afresh (PlayerPrefs reload from GAME_DATA).</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToList()) DestroyNow(go);
            s_Objects.Clear(); s_ToDestroy.Clear(); s_Kept.Clear(); s_Scenes.Clear(); s_PendingLifecycle.Clear();
            s_PendingScene = null; s_PendingOp = null; s_FixedAccumulator = 0f; s_Deferring = 0;
            Coroutines.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            Application.s_LoadedLevelName = "";
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
        internal static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        /// <summary>Loads a registered scene now: the objects not kept on load go, the scene is built, then its scripts wake.</summary>
        public static void LoadSceneNow(string name)
        {
            foreach (var go in s_Objects.Where(g => g.transform.parent == null && !s_Kept.Contains(g) && (g.hideFlags & HideFlags.DontSave) == 0).ToList()) DestroyNow(go);
            Application.s_LoadedLevelName = name;
            Build(s_Scenes[name]);
        }

        /// <summary>Runs code that creates objects, waking their scripts only when it is done, as a scene load or Instantiate does.</summary>
        public static void Build(Action build)
        {
            s_Deferring++;
            try { build(); }
            finally { s_Deferring--; }
            if (s_Deferring == 0) FlushLifecycle();
        }

        static void FlushLifecycle()
        {
            while (s_PendingLifecycle.Count > 0)
            {
                var list = s_PendingLifecycle.ToList();
                s_PendingLifecycle.Clear();
                foreach (var mb in list) Lifecycle.Refresh(mb);
            }
        }

        internal static void RequestLoad(string name, AsyncOperation op) { s_PendingScene = name; s_PendingOp = op; }

        internal static void Register(GameObject go) { s_Objects.Add(go); }
        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToList(); }

        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var child in root.transform.m_Children.ToList())
                foreach (var g in Subtree(child.gameObject)) yield return g;
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) s_Kept.Add(go.transform.root.gameObject);
        }

        internal static Type FindType(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = asm.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null) return null;
            // Only the first type a RequireComponent names (m_Type0) is added, before the new
            // component exists; Unity's RequireComponent can name up to three types.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            Serialization.FillEmpty(c);
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) Wake(mb);
            return c;
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (s_Deferring > 0) s_PendingLifecycle.Add(mb);
            else Lifecycle.Refresh(mb);
        }

        internal static void ScheduleDestroy(Object obj, float t) { s_ToDestroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToList()) if (!(c is Transform)) DestroyNow(c);
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                go.transform.m_Destroyed = true;
                s_Objects.Remove(go);
                s_Kept.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_On) { mb.m_On = false; Messages.Call(mb, "OnDisable", null, false); }
                    if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null, false);
                    Coroutines.Stop(mb, r => true);
                    mb.m_Invokes.Clear();
                }
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static IEnumerable<MonoBehaviour> LiveScripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_Objects.ToList())
                if (go.m_ActiveInHierarchy && !go.m_Destroyed)
                    foreach (var c in go.m_Components)
                        if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed) list.Add(mb);
            // OrderBy is stable, so scripts sharing an order run in object creation order, then
            // component order; Unity gives no such guarantee.
            return list.OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out int order) ? order : 0);
        }

        static void CallAll(string message, bool startedOnly)
        {
            foreach (var mb in LiveScripts())
                if (mb.IsLive && (!startedOnly || mb.m_Started) && Messages.Methods(mb.GetType(), message).Length > 0)
                    Messages.Call(mb, message, null, false);
        }

        /// <summary>Runs one frame of FrameStep seconds.</summary>
        public static void Step() { Step(FrameStep); }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, the engine's components, rendering, destruction, scene loads.</summary>
        public static void Step(float realSeconds)
        {
            Time.Advance(realSeconds);
            foreach (var mb in LiveScripts())
                if (!mb.m_Started && mb.IsLive) { mb.m_Started = true; Messages.Call(mb, "Start", null, false); }
            s_FixedAccumulator += Time.deltaTime;
            while (s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                CallAll("FixedUpdate", true);
            }
            CallAll("Update", true);
            RunInvokes();
            Coroutines.Tick();
            CallAll("LateUpdate", true);
            foreach (var go in s_Objects.ToList())
                if (go.m_ActiveInHierarchy && !go.m_Destroyed)
                    foreach (var c in go.m_Components.ToList())
                        if (c.IsLive) c.EngineUpdate();
            Rendering.RenderFrame(s_Objects.ToList());
            // Destroy calls that are due take effect only after this frame's rendering, while
            // Unity completes them after the Update loop and before rendering.
            foreach (var d in s_ToDestroy.Where(d => d.time <= Time.time).ToList()) { s_ToDestroy.Remove(d); DestroyNow(d.obj); }
            if (s_PendingOp != null) s_PendingOp.Tick();
            if (s_PendingScene != null && (s_PendingOp == null || s_PendingOp.allowSceneActivation))
            {
                string name = s_PendingScene; var op = s_PendingOp;
                s_PendingScene = null; s_PendingOp = null;
                LoadSceneNow(name);
                if (op != null) op.Finish();
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for that many seconds of real time.</summary>
        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            for (int i = 0; i < frames; i++) Step();
        }

        static void RunInvokes()
        {
            foreach (var mb in s_Objects.ToList().SelectMany(g => g.m_Components.OfType<MonoBehaviour>().ToList()))
            {
                foreach (var inv in mb.m_Invokes.ToList())
                {
                    if (mb.m_Destroyed || inv.Due > Time.time || !mb.m_Invokes.Contains(inv)) continue;
                    if (inv.Rate > 0f) inv.Due += inv.Rate; else mb.m_Invokes.Remove(inv);
                    Messages.Call(mb, inv.Name, null, false);
                }
            }
        }

        /// <summary>Sends OnApplicationPause(paused) to every script, as the device pausing and resuming the app does.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var mb in LiveScripts()) Messages.Call(mb, "OnApplicationPause", paused, false);
        }
    }
}
