// Stand-in for the Unity player itself: the object registry, the lifecycle messages, the coroutine scheduler, scene loading and the frame loop, with a small API for the program that plays Unity's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine. Not part of Unity: the Player program and the tests call it.
    /// A frame (Frame()) runs, in order: time += 1/60 s; scene-load progress and activation; pending Starts;
    /// Update; coroutines (null, WaitForSeconds, nested enumerators, handles); due animation events; OnGUI
    /// (GuiLabels is refilled); WaitForEndOfFrame coroutines.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Every frame moves game time forward by exactly this step, whatever real time passes. A
        /// Unity player measures the real time between frames. Here time advances only when Frame
        /// runs.
        /// </summary>
        public const float DeltaTime = 1f / 60f;

        internal static double time, levelLoadTime;
        internal static int frame;
        internal static List<Animator> animators = new List<Animator>();
        internal static readonly List<Camera> cameras = new List<Camera>();
        internal static Touch[] touches = new Touch[0];

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> updaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> guis = new List<MonoBehaviour>();
        private static List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        private static List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static List<Coroutine> endOfFrame = new List<Coroutine>();
        private static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<string> guiLabels = new List<string>();
        private static HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        private static int batchDepth;
        private static bool inFrame, needsCompact;
        private static string activeScene = "";
        private static volatile TextWriter log = Console.Error;
        private static string dataPath;

        // ---------------------------------------------------------------- host settings

        /// <summary>Where Debug output goes (stderr by default); null silences it.</summary>
        public static TextWriter Log { get => log; set => log = value; }

        /// <summary>The data folder (Application.persistentDataPath; PlayerPrefs live in playerprefs.json there).
        /// Defaults to $MATCHTHREE_DATA, else a "MatchThree" folder under the user's local application data.</summary>
        public static string DataPath
        {
            get => dataPath ??= DefaultDataPath();
            set => dataPath = string.IsNullOrEmpty(value) ? null : Path.GetFullPath(value);
        }

        /// <summary>The folder Resources.Load reads (default: "Resources" next to the running program).</summary>
        internal static readonly string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Fixed portrait size. A Unity player reports the real window or device resolution.
        /// </summary>
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;
        /// <summary>
        /// Stays English unless set. Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>Set by Application.Quit().</summary>
        public static bool QuitRequested { get; set; }

        /// <summary>What GUI.Label drew during the last frame's OnGUI pass.</summary>
        public static IReadOnlyList<string> GuiLabels => guiLabels;

        public static string ActiveSceneName => activeScene;

        /// <summary>Live root objects (active or not) in creation order; prefabs excluded.</summary>
        public static IEnumerable<GameObject> Roots() =>
            objects.Where(g => !g.destroyed && !g.isPrefab && g.parentGo == null).ToArray();

        private static string DefaultDataPath()
        {
            var env = Environment.GetEnvironmentVariable("MATCHTHREE_DATA");
            if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
            var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "MatchThree");
        }

        // ---------------------------------------------------------------- host actions

        /// <summary>Runs build as a deferred batch: components added inside get no Awake until it returns, so
        /// their fields can be set first; then Awake+OnEnable run for every active one in creation order.
        /// Starts run at the next frame.</summary>
        public static void Build(Action build)
        {
            batchDepth++;
            try { build(); }
            finally { EndBatch(); }
        }

        /// <summary>Registers a scene: its builder runs as a deferred batch when the scene is activated.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Loads a registered scene at once (unload, build, Awake/OnEnable); Starts run at the next frame.</summary>
        public static void LoadScene(string name)
        {
            if (!scenes.ContainsKey(name)) throw new ArgumentException($"Scene '{name}' is not registered.");
            ActivateScene(name, true);
        }

        /// <summary>Turns a root object into a prefab asset: out of every scene, never messaged or destroyed by
        /// loads. Instantiate it to get live copies. Build it inside Build() so none of its components awake.</summary>
        public static void MakePrefab(GameObject go)
        {
            if (go.parentGo != null) go.transform.SetParent(null, true);
            SetSceneFlags(go, false, true);
            foreach (var node in Subtree(go))
                foreach (var c in node.components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.enabledState = false;
                        foreach (var co in mb.coroutines.ToArray()) StopCoroutine(co);
                    }
                    else c.OnDeactivated();
                }
        }

        /// <summary>The touches Input reports from the next frame on; they stay until changed.</summary>
        public static void SetTouches(params Touch[] newTouches) => touches = newTouches == null ? new Touch[0] : (Touch[])newTouches.Clone();

        /// <summary>Input.GetKeyUp(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key) => pendingKeys.Add(key);

        internal static bool KeyUp(KeyCode key) => keysUp.Contains(key);

        /// <summary>Sends OnApplicationQuit to every live script that has awoken.</summary>
        public static void Quit()
        {
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || go.isPrefab) continue;
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, Messages.Of(mb.GetType()).OnApplicationQuit);
            }
        }

        /// <summary>For tests: destroys every object (scene, DontDestroyOnLoad and prefabs), sending OnDisable and
        /// OnDestroy to scripts that had them due; forgets scenes, loads, coroutines, touches, keys and GUI labels;
        /// resets time, Application settings (targetFrameRate -1, quit flag, language) and
        /// Random. PlayerPrefs, DataPath and Log are kept.</summary>
        public static void Reset()
        {
            batchDepth = 0;
            DestroyObjects(objects.Where(g => !g.destroyed).ToList());
            objects.Clear(); updaters.Clear(); guis.Clear(); coroutines.Clear(); cameras.Clear();
            loads.Clear(); scenes.Clear(); guiLabels.Clear(); pendingKeys.Clear(); keysUp.Clear();
            startQueue = new List<MonoBehaviour>(); pendingAwake = new List<MonoBehaviour>();
            endOfFrame = new List<Coroutine>(); animators = new List<Animator>();
            touches = new Touch[0];
            time = 0; levelLoadTime = 0; frame = 0; activeScene = ""; inFrame = false; needsCompact = false;
            Application.targetFrameRate = -1;
            QuitRequested = false;
            SystemLanguage = SystemLanguage.English;
            Random.ResetState();
        }

        // ---------------------------------------------------------------- frames

        public static void Frame()
        {
            if (inFrame) throw new InvalidOperationException("EngineHost.Frame is not re-entrant.");
            inFrame = true;
            try
            {
                frame++;
                time += DeltaTime;
                (keysUp, pendingKeys) = (pendingKeys, keysUp);
                pendingKeys.Clear();
                StepSceneLoads();
                RunStarts();
                RunUpdates();
                RunCoroutines();
                RunAnimators();
                RunGui();
                RunEndOfFrame();
            }
            finally { inFrame = false; }
            if (needsCompact) Compact();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs as many frames as cover the given game time.</summary>
        public static void RunFor(float seconds) => RunFrames((int)Math.Ceiling(seconds / DeltaTime - 1e-4));

        /// <summary>Runs frames until condition holds (checked before each frame) or maxSeconds of game time pass;
        /// returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / DeltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        private static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var list = startQueue;
                startQueue = new List<MonoBehaviour>();
                foreach (var mb in list)
                {
                    mb.startQueued = false;
                    if (mb.destroyed || mb.started || !mb.enabledState) continue;
                    mb.started = true;
                    Call(mb, Messages.Of(mb.GetType()).Start);
                }
            }
        }

        private static void RunUpdates()
        {
            int n = updaters.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = updaters[i];
                if (mb.destroyed || !mb.started || !mb.enabledState) continue;
                try { mb.updateCall(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// <summary>
        /// Each script's OnGUI runs once per frame here. Unity calls OnGUI at least twice per
        /// frame, for its layout and repaint events, plus once per input event.
        /// </summary>
        private static void RunGui()
        {
            guiLabels.Clear();
            int n = guis.Count;
            for (int i = 0; i < n; i++)
            {
                var mb = guis[i];
                if (mb.destroyed || !mb.enabledState) continue;
                try { mb.guiCall(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void AddGuiLabel(string text) => guiLabels.Add(text);

        private static void RunAnimators()
        {
            if (animators.Count == 0) return;
            var list = animators;
            animators = new List<Animator>();
            foreach (var a in list) a.queued = false;
            foreach (var a in list)
                if (a.Step(time) && !a.queued) { a.queued = true; animators.Add(a); }
        }

        private static void Compact()
        {
            needsCompact = false;
            objects.RemoveAll(g => g.destroyed);
            updaters.RemoveAll(m => m.destroyed);
            guis.RemoveAll(m => m.destroyed);
            cameras.RemoveAll(c => c.destroyed);
        }

        // ---------------------------------------------------------------- objects and lifecycle

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(GameObject g) { list.Add(g); foreach (var c in g.children) Walk(c); }
            Walk(go);
            return list;
        }

        internal static void SetSceneFlags(GameObject go, bool persistent, bool prefab)
        {
            foreach (var g in Subtree(go)) { g.persistent = persistent; g.isPrefab = prefab; }
        }

        internal static void MarkPersistent(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is null || go.destroyed || go.isPrefab) return;
            while (go.parentGo != null) go = go.parentGo;
            SetSceneFlags(go, true, false);
        }

        internal static GameObject FindObject(string name)
        {
            foreach (var go in objects)
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (go.parentGo == null && name.Contains('/') && name.StartsWith(go.name + "/"))
                {
                    var t = go.transform.Find(name.Substring(go.name.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first live camera that is active and enabled, in the order of the cameras
        /// list, with no tag check. Unity's Camera.main only considers cameras tagged MainCamera.
        /// </summary>
        internal static Camera MainCamera()
        {
            foreach (var c in cameras)
                if (!c.destroyed && c.isActiveAndEnabled) return c;
            return null;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) Activate(mb);
        }

        /// <summary>Called for every object whose activeSelf or parent changed: OnEnable/OnDisable for every
        /// component whose activeInHierarchy changed, children included, synchronously.</summary>
        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (go.isPrefab || go.destroyed) return;
            bool now = go.activeInHierarchy;
            if (now == was) return;
            var nodes = new List<GameObject>();
            void Collect(GameObject g) { nodes.Add(g); foreach (var c in g.children) if (c.activeSelfFlag) Collect(c); }
            Collect(go);
            foreach (var n in nodes)
                foreach (var c in n.components.ToArray())
                {
                    if (c.destroyed || n.activeInHierarchy != now) continue;
                    if (now) c.OnActivated(); else c.OnDeactivated();
                }
        }

        /// <summary>Awake (once, deferred inside a batch) then OnEnable for a script on an active object.</summary>
        internal static void Activate(MonoBehaviour mb)
        {
            var go = mb.m_GameObject;
            if (mb.destroyed || go == null || !go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                if (batchDepth > 0)
                {
                    if (!mb.pendingAwake) { mb.pendingAwake = true; pendingAwake.Add(mb); }
                    return;
                }
                mb.awoken = true;
                var m = Messages.Of(mb.GetType());
                if (m.Update != null) { mb.updateCall = MakeAction(mb, m.Update); updaters.Add(mb); }
                if (m.OnGUI != null) { mb.guiCall = MakeAction(mb, m.OnGUI); guis.Add(mb); }
                Call(mb, m.Awake);
                if (mb.destroyed || !go.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.enabledState)
            {
                mb.enabledState = true;
                Call(mb, Messages.Of(mb.GetType()).OnEnable);
                if (mb.enabledState && !mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.awoken) return;
            if (mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, Messages.Of(mb.GetType()).OnDisable);
            }
            foreach (var c in mb.coroutines.ToArray()) StopCoroutine(c);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || mb.destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else if (mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, Messages.Of(mb.GetType()).OnDisable);
            }
        }

        private static void EndBatch()
        {
            if (--batchDepth > 0) return;
            var list = pendingAwake;
            pendingAwake = new List<MonoBehaviour>();
            foreach (var mb in list)
            {
                mb.pendingAwake = false;
                Activate(mb);
            }
        }

        /// <summary>OnDisable for all, then OnDestroy for all that had awoken, then every object becomes fake null.</summary>
        private static void DestroyObjects(List<GameObject> nodes)
        {
            foreach (var n in nodes)
                foreach (var c in n.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.enabledState)
                    {
                        mb.enabledState = false;
                        Call(mb, Messages.Of(mb.GetType()).OnDisable);
                    }
            foreach (var n in nodes)
                foreach (var c in n.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken)
                        Call(mb, Messages.Of(mb.GetType()).OnDestroy);
            foreach (var n in nodes)
            {
                foreach (var c in n.components) Kill(c);
                n.destroyed = true;
            }
            foreach (var n in nodes)
                if (n.parentGo != null && !n.parentGo.destroyed) n.parentGo.children.Remove(n);
            needsCompact = true;
        }

        private static void Kill(Component c)
        {
            if (c.destroyed) return;
            c.destroyed = true;
            c.OnDestroyed();
            if (c is MonoBehaviour mb)
            {
                mb.enabledState = false;
                foreach (var co in mb.coroutines.ToArray()) StopCoroutine(co);
            }
            needsCompact = true;
        }

        // ---------------------------------------------------------------- scenes

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            if (name == null || !scenes.ContainsKey(name))
                throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been registered (EngineHost.RegisterScene).");
            var op = new AsyncOperation(name);
            loads.Add(op);
            return op;
        }

        /// <summary>Only the first queued load advances: 0.45, then 0.9 on the next frame, where it holds while
        /// allowSceneActivation is false; on a later frame with activation allowed the scene is switched.</summary>
        private static void StepSceneLoads()
        {
            if (loads.Count == 0) return;
            var op = loads[0];
            if (op.progress < 0.9f)
            {
                op.progress = Math.Min(0.9f, op.progress + 0.45f);
                return;
            }
            if (!op.allowSceneActivation) return;
            loads.RemoveAt(0);
            ActivateScene(op.sceneName, false);
            op.progress = 1f;
            op.isDone = true;
        }

        private static void ActivateScene(string name, bool rethrow)
        {
            var build = scenes[name];
            DestroyObjects(objects.Where(g => !g.destroyed && !g.persistent && !g.isPrefab).ToList());
            Compact();
            activeScene = name;
            levelLoadTime = time;
            batchDepth++;
            try { build(); }
            catch (Exception e) when (!rethrow) { Debug.LogException(e); }
            finally { EndBatch(); }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (mb.destroyed || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{mb.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine };
            c.stack.Push(routine);
            mb.coroutines.Add(c);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c.done) return;
            c.done = true;
            c.stack.Clear();
            c.owner.coroutines.Remove(c);
        }

        /// <summary>Advances the coroutine until it waits: a yielded enumerator is pushed and run at once, a
        /// finished one pops back to its parent, which continues in the same step.</summary>
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(c);
                    return;
                }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { StopCoroutine(c); return; }
                    continue;
                }
                switch (top.Current)
                {
                    case null:
                        c.readyFrame = frame + 1;
                        return;
                    case WaitForSeconds w:
                        c.readyFrame = frame + 1;
                        c.resumeAt = time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.atEndOfFrame = true;
                        endOfFrame.Add(c);
                        return;
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        c.waitFor = other;
                        c.readyFrame = frame;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.waitFor = op;
                        c.readyFrame = frame;
                        return;
                    default:
                        c.readyFrame = frame + 1;
                        return;
                }
            }
        }

        private static bool Ready(Coroutine c)
        {
            if (c.atEndOfFrame || frame < c.readyFrame) return false;
            switch (c.waitFor)
            {
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return time + 1e-6 >= c.resumeAt;
            }
        }

        private static void RunCoroutines()
        {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++)
            {
                var c = coroutines[i];
                if (c.done || !Ready(c)) continue;
                c.waitFor = null;
                c.resumeAt = 0;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        private static void RunEndOfFrame()
        {
            var list = endOfFrame;
            endOfFrame = new List<Coroutine>();
            foreach (var c in list)
            {
                if (c.done) continue;
                c.atEndOfFrame = false;
                Step(c);
            }
        }

        // ---------------------------------------------------------------- messages by reflection

        private sealed class Messages
        {
            private static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            /// <summary>
            /// Only these eight messages are ever looked up, so a script's LateUpdate, FixedUpdate
            /// or OnApplicationPause is never called in this stub, unlike in Unity.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnGUI, OnApplicationQuit;

            public static Messages Of(Type t)
            {
                if (cache.TryGetValue(t, out var m)) return m;
                m = new Messages
                {
                    Awake = Find(t, "Awake"), OnEnable = Find(t, "OnEnable"), Start = Find(t, "Start"),
                    Update = Find(t, "Update"), OnDisable = Find(t, "OnDisable"), OnDestroy = Find(t, "OnDestroy"),
                    OnGUI = Find(t, "OnGUI"), OnApplicationQuit = Find(t, "OnApplicationQuit"),
                };
                cache[t] = m;
                return m;
            }

            /// <summary>The most derived parameterless instance method of that name, any visibility.</summary>
            private static MethodInfo Find(Type t, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var mi = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                    if (mi != null && !mi.IsGenericMethodDefinition) return mi;
                }
                return null;
            }
        }

        private static readonly Dictionary<(Type, string, bool), MethodInfo> sendCache = new Dictionary<(Type, string, bool), MethodInfo>();

        /// <summary>One script's part of SendMessage.</summary>
        internal static void Message(MonoBehaviour mb, string name, object value)
        {
            var key = (mb.GetType(), name, value != null);
            if (!sendCache.TryGetValue(key, out var mi))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = mb.GetType(); mi == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var candidates = t.GetMethods(flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
                    mi = candidates.OrderBy(m => m.GetParameters().Length == (value != null ? 1 : 0) ? 0 : 1).FirstOrDefault();
                }
                sendCache[key] = mi;
            }
            if (mi == null) return;
            object[] args = null;
            var ps = mi.GetParameters();
            if (ps.Length == 1)
            {
                var pt = ps[0].ParameterType;
                object arg;
                if (value == null) arg = pt.IsValueType ? Activator.CreateInstance(pt) : null;
                else if (pt.IsInstanceOfType(value)) arg = value;
                else
                {
                    try { arg = Convert.ChangeType(value, pt); }
                    catch (Exception) { Debug.LogError($"SendMessage {name}: cannot pass a {value.GetType().Name} as {pt.Name}."); return; }
                }
                args = new[] { arg };
            }
            Call(mb, mi, args);
        }

        private static void Call(MonoBehaviour mb, MethodInfo mi, object[] args = null)
        {
            if (mi == null) return;
            try
            {
                var result = mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                if (result is IEnumerator routine && mi.Name == "Start") StartCoroutine(mb, routine);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        private static Action MakeAction(MonoBehaviour mb, MethodInfo mi) =>
            mi.ReturnType == typeof(void) ? (Action)mi.CreateDelegate(typeof(Action), mb) : () => mi.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}
