// Stand-in for Unity (UnityEngine): the player loop. Not Unity itself; a plain .NET replacement that
// runs the MonoBehaviour lifecycle (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy), coroutines, deferred Destroy and scene loading, frame by frame.
// Engine is the stand-in's own entry (not a Unity API) for the host program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal sealed class SceneData
        {
            public string name;
            public int buildIndex = -1;
            public int handle;
            public bool isLoaded = true;
        }

        static readonly SortedDictionary<int, GameObject> s_Objects = new SortedDictionary<int, GameObject>();
        /// <summary>
        /// Sorted by instance ID, so each phase calls scripts in creation order; Unity leaves this
        /// order unspecified unless a script execution order is set.
        /// </summary>
        static readonly SortedDictionary<int, MonoBehaviour> s_Behaviours = new SortedDictionary<int, MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DelayedDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly Dictionary<string, KeyValuePair<int, Action>> s_SceneBuilders = new Dictionary<string, KeyValuePair<int, Action>>();
        static readonly List<string> s_SceneOrder = new List<string>();
        internal static readonly List<SceneData> s_LoadedScenes = new List<SceneData>();
        internal static readonly List<AsyncOperation> s_LoadQueue = new List<AsyncOperation>();
        static readonly List<AsyncOperation> s_UnloadQueue = new List<AsyncOperation>();
        static readonly Dictionary<string, MethodInfo> s_MethodCache = new Dictionary<string, MethodInfo>();
        static int s_BatchDepth;
        static readonly List<GameObject> s_BatchPending = new List<GameObject>();
        static int s_SceneHandle;
        internal static SceneData s_ActiveScene = new SceneData { name = "", handle = 0 };
        internal static readonly SceneData s_DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", handle = -1 };
        internal static readonly SceneData s_AssetScene = new SceneData { name = "", handle = -2, isLoaded = false };
        static SceneData s_BuildingScene;
        static readonly Stopwatch s_Wall = Stopwatch.StartNew();
        static double s_WallStart;

        /// <summary>Seconds of simulated time per frame; 0 follows Application.targetFrameRate (60 when unset).</summary>
        public static float FrameTime = 0f;
        /// <summary>How fast simulated time runs against the wall clock (1 = real time, 0 = as fast as possible).</summary>
        public static double Speed = 1.0;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Hooks for the plug-in stand-ins (tweens, skeletons) run after each phase.</summary>
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;
        public static event Action OnFixedUpdate;
        /// <summary>Raised by Reset, so that the plug-in stand-ins forget their state too.</summary>
        public static event Action OnReset;

        static Engine()
        {
            s_LoadedScenes.Add(s_ActiveScene);
        }

        // ---- host entry --------------------------------------------------------------------

        /// <summary>Registers a scene name with the code that builds its objects (what the scene file holds).</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_SceneBuilders.ContainsKey(name)) s_SceneOrder.Add(name);
            s_SceneBuilders[name] = new KeyValuePair<int, Action>(s_SceneOrder.IndexOf(name), build);
        }

        internal static string SceneNameAt(int buildIndex) { return buildIndex >= 0 && buildIndex < s_SceneOrder.Count ? s_SceneOrder[buildIndex] : null; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            // Unlike Unity, which measures each frame's real length, the length is fixed:
            // FrameTime when set, else 1/targetFrameRate, e.g. 1/60 ≈ 0.0167 s when
            // targetFrameRate is -1.
            float frame = FrameTime > 0 ? FrameTime : 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.BeginFrame(frame);
            Input.BeginFrame();

            RunPendingStarts();
            Time.s_FixedAccumulator += Time.deltaTime;
            while (Time.s_FixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                Time.s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_FixedSteps++;
                foreach (var mb in LiveBehaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "FixedUpdate");
                Raise(OnFixedUpdate);
                ResumeCoroutines(Phase.Fixed);
                Time.s_InFixedStep = false;
            }
            RunPendingStarts();

            foreach (var mb in LiveBehaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "Update");
            ResumeCoroutines(Phase.Update);
            Raise(OnUpdate);
            foreach (var mb in LiveBehaviours()) if (mb.m_Started && Runs(mb)) Call(mb, "LateUpdate");
            Raise(OnLateUpdate);
            ResumeCoroutines(Phase.EndOfFrame);

            ProcessDestroys();
            ProcessSceneLoads();
            PlayerPrefs.FlushIfDirty();
        }

        /// <summary>Runs frames until the condition holds or the simulated seconds run out; paces by Speed.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (QuitRequested || Time.unscaledTime >= end) return condition();
                StepPaced();
            }
            return true;
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end && !QuitRequested) StepPaced();
        }

        /// <summary>One frame, then a wait so that simulated time runs at Speed times the wall clock.</summary>
        public static void StepPaced()
        {
            Step();
            if (Speed <= 0) return;
            double target = s_WallStart + Time.unscaledTime / Speed;
            double now = s_Wall.Elapsed.TotalSeconds;
            if (target > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Math.Min(target - now, 1.0)));
            else if (now - target > 0.5) s_WallStart += now - target - 0.5;
        }

        /// <summary>Ends the run as the player does at quit: OnApplicationQuit, then every object is destroyed.</summary>
        public static void Shutdown()
        {
            foreach (var mb in LiveBehaviours()) Call(mb, "OnApplicationQuit");
            foreach (var go in s_Objects.Values.Where(g => g.m_Transform.m_Parent == null).ToArray()) DestroyImmediate(go);
            PlayerPrefs.Save();
        }

        /// <summary>Points Application.persistentDataPath (and the PlayerPrefs kept there) at another folder.</summary>
        public static void SetPersistentDataPath(string path)
        {
            Application.s_PersistentDataPath = path.Replace('\\', '/');
            PlayerPrefs.Reload();
            SystemInfo.Reload();
        }

        /// <summary>Destroys every object and forgets queued work, loaded scenes and time (for tests).</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.Values.Where(g => g.m_Transform.m_Parent == null).ToArray()) DestroyImmediate(go);
            s_Objects.Clear(); s_Behaviours.Clear(); s_PendingStart.Clear(); s_Coroutines.Clear();
            s_DelayedDestroy.Clear(); s_DestroyQueue.Clear(); s_LoadQueue.Clear(); s_UnloadQueue.Clear();
            s_LoadedScenes.Clear();
            s_ActiveScene = new SceneData { name = "", handle = ++s_SceneHandle };
            s_LoadedScenes.Add(s_ActiveScene);
            QuitRequested = false;
            Time.Reset();
            s_WallStart = s_Wall.Elapsed.TotalSeconds;
            Raise(OnReset);
        }

        // ---- objects -----------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            s_Objects[go.m_InstanceID] = go;
            go.m_Scene = s_BuildingScene ?? s_ActiveScene;
        }

        internal static IEnumerable<GameObject> AllGameObjects() { return s_Objects.Values.Where(g => !g.m_Destroyed).ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in s_Objects.Values.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.m_Components.ToArray())
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }

        internal static IEnumerable<GameObject> SceneRoots(SceneData scene)
        {
            return s_Objects.Values.Where(g => !g.m_Destroyed && g.m_Scene == scene && g.m_Transform.m_Parent == null).ToArray();
        }

        static MonoBehaviour[] LiveBehaviours() { return s_Behaviours.Values.ToArray(); }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
                throw new ArgumentException("AddComponent asking for invalid type " + type);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!go.m_Components.Any(req.m_Type0.IsInstanceOfType)) AddComponent(go, req.m_Type0);

            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb) s_Behaviours[mb.m_InstanceID] = mb;
            BeginBatch();
            try { EngineSerializer.ApplyDefaults(c, go.m_IsPlaceholder); }
            finally { s_BatchPending.Add(go); EndBatch(); }
            return c;
        }

        /// <summary>A copied component joins the loop; its activation comes with its object's.</summary>
        internal static void Attach(Component c)
        {
            if (c is MonoBehaviour mb) s_Behaviours[mb.m_InstanceID] = mb;
        }

        internal static void BeginBatch() { s_BatchDepth++; }

        internal static void EndBatch()
        {
            if (--s_BatchDepth > 0) return;
            while (s_BatchPending.Count > 0)
            {
                var pending = s_BatchPending.ToArray();
                s_BatchPending.Clear();
                foreach (var go in pending)
                    if (!go.m_Destroyed && go.activeInHierarchy) Activate(go);
            }
        }

        /// <summary>The object became active in the hierarchy: Awake (once) and OnEnable for its scripts.</summary>
        internal static void Activate(GameObject go)
        {
            if (s_BatchDepth > 0) { s_BatchPending.Add(go); return; }
            foreach (var g in go.Walk(false).ToArray())
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb) ActivateBehaviour(mb);
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
                if (!mb.m_Started && !s_PendingStart.Contains(mb)) s_PendingStart.Add(mb);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopAllCoroutines(mb);
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_Destroyed || mb.m_GameObject == null) return;
            if (mb.m_Enabled) { if (mb.m_GameObject.activeInHierarchy && s_BatchDepth == 0) ActivateBehaviour(mb); }
            else if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        static void RunPendingStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                var list = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (var mb in list)
                {
                    if (mb.m_Started || mb.m_Destroyed) continue;
                    if (!Runs(mb)) continue;
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go == null) return;
            SetScene(go.m_Transform.root.m_GameObject, s_DontDestroyScene);
        }

        internal static void ReparentScene(GameObject go, SceneData scene) { SetScene(go, scene); }

        static void SetScene(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (var child in go.m_Transform.m_Children) SetScene(child.m_GameObject, scene);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null)) return;
            if (t > 0) s_DelayedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            else if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj);
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable"); }
                StopAllCoroutines(mb);
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                s_Behaviours.Remove(mb.m_InstanceID);
                s_PendingStart.Remove(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = go.Walk(true).ToList();
            foreach (var g in all)
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_OnEnableCalled) { mb.m_OnEnableCalled = false; Call(mb, "OnDisable"); }
            foreach (var g in all)
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                {
                    StopAllCoroutines(mb);
                        if (mb.m_Awoken && !mb.m_Destroyed) Call(mb, "OnDestroy");
                }
            if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            foreach (var g in all)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) { s_Behaviours.Remove(mb.m_InstanceID); s_PendingStart.Remove(mb); }
                }
                s_Objects.Remove(g.m_InstanceID);
            }
        }

        static void ProcessDestroys()
        {
            for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
            {
                if (s_DelayedDestroy[i].Value > Time.time) continue;
                if (!s_DestroyQueue.Contains(s_DelayedDestroy[i].Key)) s_DestroyQueue.Add(s_DelayedDestroy[i].Key);
                s_DelayedDestroy.RemoveAt(i);
            }
            while (s_DestroyQueue.Count > 0)
            {
                var list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in list) DestroyImmediate(o);
            }
        }

        // ---- calls -------------------------------------------------------------------------

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            string key = type.FullName + ":" + name + ":" + paramCount;
            lock (s_MethodCache)
            {
                if (s_MethodCache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition);
                s_MethodCache[key] = found;
                return found;
            }
        }

        /// <summary>Calls a message method by name, as the engine does; an exception is logged and the frame goes on.</summary>
        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = FindMethod(mb.GetType(), name, 0);
            if (m == null) return;
            Invoke(mb, m, null);
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var result = m.Invoke(mb, args);
                // Any message method that returns IEnumerator is started as a coroutine here,
                // whereas Unity does not accept Update as a coroutine.
                if (result is IEnumerator routine && !mb.m_Destroyed) StartCoroutine(mb, routine, m.Name);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, mb);
            }
            catch (Exception e)
            {
                Debug.LogException(e, mb);
            }
        }

        static void Raise(Action hook)
        {
            if (hook == null) return;
            try { hook(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- coroutines --------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine, string methodName)
        {
            foreach (var c in s_Coroutines.ToArray())
            {
                if (c.m_Owner != (object)owner) continue;
                if ((co != null && c == co) || (routine != null && c.m_Root == routine) || (methodName != null && c.m_MethodName == methodName))
                    Finish(c, true);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner) Finish(c, true);
        }

        /// <summary>Ends a coroutine. One that ran to its end resumes the coroutines yielding it; one that was
        /// stopped (or whose script went away) leaves them waiting for good, as the engine does.</summary>
        static void Finish(Coroutine co, bool stopped = false)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Stopped = stopped;
            s_Coroutines.Remove(co);
            if (stopped) return;
            foreach (var waiter in s_Coroutines.ToArray())
                if (!waiter.m_Done && waiter.m_Wait == co) { waiter.m_Wait = null; Advance(waiter); }
        }

        enum Phase { Fixed, Update, EndOfFrame }

        static bool IsReady(Coroutine co, Phase phase)
        {
            switch (co.m_Wait)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed && Time.s_FixedSteps > co.m_WaitFixedStep;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case Coroutine c: return c.m_Done && !c.m_Stopped;
            }
            if (phase != Phase.Update || Time.frameCount <= co.m_WaitFrame) return false;
            switch (co.m_Wait)
            {
                case WaitForSeconds w: return Time.time >= w.m_ResumeAt;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { Finish(co, true); continue; }
                if (!IsReady(co, phase)) continue;
                co.m_Wait = null;
                Advance(co);
            }
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.m_Owner);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine)) { co.m_Stack.Push(nested); continue; }
                if (current is WaitForSeconds ws) ws.m_ResumeAt = Time.time + ws.m_Seconds;
                co.m_Wait = current;
                co.m_WaitFrame = Time.frameCount;
                co.m_WaitFixedStep = Time.s_FixedSteps;
                if (current is Coroutine child && child.m_Done) { co.m_Wait = null; continue; }
                return;
            }
        }

        // ---- scenes ------------------------------------------------------------------------

        internal static AsyncOperation QueueLoad(string name, SceneManagement.LoadSceneMode mode, bool sync)
        {
            if (name == null || !s_SceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation { m_SceneName = name, m_Mode = mode };
            if (sync) { op.m_Progress = 0.9f; op.m_Sync = true; }
            s_LoadQueue.Add(op);
            return op;
        }

        internal static AsyncOperation QueueUnload(SceneData scene)
        {
            var op = new AsyncOperation { m_UnloadScene = scene };
            s_UnloadQueue.Add(op);
            return op;
        }

        static void ProcessSceneLoads()
        {
            foreach (var op in s_UnloadQueue.ToArray())
            {
                s_UnloadQueue.Remove(op);
                UnloadScene(op.m_UnloadScene);
                op.Complete();
            }
            // LoadScene forces the operations queued before it to complete, even those held back by
            // allowSceneActivation = false.
            for (int forced = s_LoadQueue.FindIndex(o => o.m_Sync); forced >= 0; forced--)
            {
                var op = s_LoadQueue[0];
                s_LoadQueue.RemoveAt(0);
                BuildScene(op.m_SceneName, op.m_Mode);
                op.Complete();
            }
            if (s_LoadQueue.Count == 0) return;
            var head = s_LoadQueue[0];
            // Unlike Unity, where progress follows real loading, an async load gains 0.3 per
            // frame: 0.3, 0.6, 0.9 over three frames, then it builds on the fourth if
            // allowSceneActivation is true.
            if (head.m_Progress < 0.9f) { head.m_Progress = Math.Min(0.9f, head.m_Progress + 0.3f); return; }
            if (!head.allowSceneActivation && !head.m_Sync) return;
            s_LoadQueue.RemoveAt(0);
            BuildScene(head.m_SceneName, head.m_Mode);
            head.Complete();
        }

        static void UnloadScene(SceneData scene)
        {
            if (scene == null || !scene.isLoaded) return;
            foreach (var root in SceneRoots(scene)) DestroyImmediate(root);
            scene.isLoaded = false;
            s_LoadedScenes.Remove(scene);
            if (s_ActiveScene == scene && s_LoadedScenes.Count > 0) s_ActiveScene = s_LoadedScenes[0];
            SceneManagement.SceneManager.RaiseUnloaded(scene);
        }

        static void BuildScene(string name, SceneManagement.LoadSceneMode mode)
        {
            if (mode == SceneManagement.LoadSceneMode.Single)
                foreach (var scene in s_LoadedScenes.ToArray()) UnloadScene(scene);
            var data = new SceneData { name = name, buildIndex = s_SceneOrder.IndexOf(name), handle = ++s_SceneHandle };
            s_LoadedScenes.Add(data);
            if (mode == SceneManagement.LoadSceneMode.Single || s_LoadedScenes.Count == 1) s_ActiveScene = data;
            var previous = s_BuildingScene;
            s_BuildingScene = data;
            BeginBatch();
            try { s_SceneBuilders[name].Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_BuildingScene = previous;
                EndBatch();
            }
            SceneManagement.SceneManager.RaiseLoaded(data, mode);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal int m_WaitFixedStep;
        internal bool m_Done;
        internal bool m_Stopped;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_ResumeAt;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_WaitUntil = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                // realtimeSinceStartup is simulated unscaled time in this stub, so the wait ends
                // after that many stepped seconds, not wall-clock seconds as in Unity.
                if (m_WaitUntil < 0) m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_WaitUntil) return true;
                m_WaitUntil = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_Done;
        internal bool m_Sync;
        internal string m_SceneName;
        internal SceneManagement.LoadSceneMode m_Mode;
        internal Engine.SceneData m_UnloadScene;

        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_Done = true;
            m_Progress = 1f;
            completed?.Invoke(this);
        }
    }
}
