// Stand-in for the Unity engine's player loop and scene manager (outside code). The player (player/) and the tests
// drive the engine through this class: they register the scene and prefab builders, load the first scene and run
// frames at a fixed 1/60 s. Like Unity, it calls the script messages by name through reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<GameObject> s_Assets = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<PendingLoad> s_PendingLoads = new List<PendingLoad>();
        static readonly List<GameObject> s_PendingActivation = new List<GameObject>();
        static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<string, Func<Object>> s_ResourceBuilders = new Dictionary<string, Func<Object>>();
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static int s_DeferDepth;
        static int s_AssetDepth;
        static string s_BuildingScene;
        internal static string s_LoadedLevelName = "";

        public static bool HasQuit { get; private set; }

        // Exceptions thrown by the scripts' messages and coroutines are logged and counted, as Unity logs them.
        public static int ExceptionCount { get; private set; }

        public static event Action<LogType, string> LogWritten;

        // ---- registries ----

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.Key == name);
            s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        public static void RegisterResource(string path, Func<Object> build)
        {
            s_ResourceBuilders[path] = build;
            s_Resources.Remove(path);
        }

        // Builds a prefab or other asset: its objects are not in any scene and get no messages until instantiated.
        public static T Asset<T>(Func<T> build)
        {
            s_AssetDepth++;
            try
            {
                return build();
            }
            finally
            {
                s_AssetDepth--;
            }
        }

        internal static int SceneIndex(string name)
        {
            return s_Scenes.FindIndex(s => s.Key == name);
        }

        internal static Object LoadResource(string path, Type type)
        {
            if (!s_Resources.TryGetValue(path, out Object res))
            {
                if (!s_ResourceBuilders.TryGetValue(path, out Func<Object> build))
                {
                    return null;
                }
                res = Asset(build);
                s_Resources[path] = res;
            }
            return type.IsInstanceOfType(res) ? res : null;
        }

        // ---- the frame loop ----

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
            {
                Step();
            }
        }

        public static void Step()
        {
            Time.s_FrameCount++;
            Time.s_Time += Time.FrameLength * Time.timeScale;
            Time.s_UnscaledTime += Time.FrameLength;
            // Real time also advances by the fixed frame length, not by the wall clock as in
            // Unity, so waits on real time depend only on how many frames are run.
            Time.s_RealtimeSinceStartup += Time.FrameLength;
            InputFrameBegin();
            RunStarts();
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedUpdate = true;
                try
                {
                    CallOnAll("FixedUpdate");
                    PhysicsFixedStep();
                    ResumeCoroutines(y => y is WaitForFixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            PhysicsFrameStep();
            RunStarts();
            CallOnAll("Update");
            ResumeCoroutines(y => !(y is WaitForEndOfFrame || y is WaitForFixedUpdate));
            CallOnAll("LateUpdate");
            ResumeCoroutines(y => y is WaitForEndOfFrame);
            RunDestroys();
            RunLoads();
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            InputFrameEnd();
        }

        static partial void InputFrameBegin();
        static partial void InputFrameEnd();
        static partial void PhysicsFixedStep();
        static partial void PhysicsFrameStep();
        static partial void ResetInput();
        static partial void ResetPhysics();
        static partial void ResetPlayerPrefs();

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] starting = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in starting)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.isActiveAndEnabled)
                    {
                        continue;
                    }
                    mb.m_Started = true;
                    CallMessage(mb, "Start", null);
                }
            }
        }

        static void CallOnAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy)
                {
                    CallMessage(mb, message, null);
                }
            }
        }

        // Sends a message to every live script, as Unity does with OnApplicationPause or OnApplicationQuit.
        public static void SendToAll(string message, object argument)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
                {
                    CallMessage(mb, message, argument);
                }
            }
        }

        public static void Quit()
        {
            if (!HasQuit)
            {
                // Only OnApplicationQuit is sent here; Unity, when quitting, also disables and
                // destroys the remaining objects, so their OnDisable and OnDestroy run, which this
                // stub does not do.
                SendToAll("OnApplicationQuit", null);
                HasQuit = true;
            }
        }

        // Clears the world between tests: every object (destroyed without messages), queue and clock; the registries
        // stay.
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.Concat(s_Assets))
            {
                go.m_Destroyed = true;
                go.m_Components.ForEach(c => c.m_Destroyed = true);
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_StartQueue.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_PendingLoads.Clear();
            s_PendingActivation.Clear();
            s_Resources.Clear();
            s_Assets.Clear();
            s_DeferDepth = s_AssetDepth = 0;
            s_LoadedLevelName = "";
            HasQuit = false;
            ExceptionCount = 0;
            Time.Reset();
            ResetInput();
            ResetPhysics();
            ResetPlayerPrefs();
        }

        // ---- scenes ----

        sealed class PendingLoad
        {
            public string Name;
            public bool Additive;
            public AsyncOperation Operation;
        }

        internal static bool IsLoadingLevel
        {
            get { return s_PendingLoads.Count > 0; }
        }

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            var op = new AsyncOperation();
            if (name == null || SceneIndex(name) < 0)
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return op;
            }
            s_PendingLoads.Add(new PendingLoad { Name = name, Additive = additive, Operation = op });
            return op;
        }

        static void RunLoads()
        {
            PendingLoad[] loads = s_PendingLoads.ToArray();
            foreach (PendingLoad load in loads)
            {
                // Every load queued before this point is done by the end of this frame, and its
                // AsyncOperation is marked done at once; Unity's asynchronous loads can take
                // several frames.
                LoadSceneNow(load.Name, load.Additive);
                s_PendingLoads.Remove(load);
                load.Operation.m_IsDone = true;
            }
        }

        // Loads a scene at once; the player starts the game with it.
        public static void LoadSceneNow(string name, bool additive = false)
        {
            int index = SceneIndex(name);
            if (!additive)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
                s_LoadedLevelName = name;
            }
            string previous = s_BuildingScene;
            s_BuildingScene = name;
            BeginDeferredActivation();
            try
            {
                s_Scenes[index].Value();
            }
            catch (Exception e)
            {
                ReportException(e);
            }
            finally
            {
                s_BuildingScene = previous;
                EndDeferredActivation();
            }
            if (!additive)
            {
                SendToAll("OnLevelWasLoaded", index);
            }
        }

        // ---- objects and components ----

        internal static void RegisterGameObject(GameObject go)
        {
            if (s_AssetDepth > 0)
            {
                go.m_IsAsset = true;
                s_Assets.Add(go);
                return;
            }
            s_GameObjects.Add(go);
            if (s_DeferDepth > 0)
            {
                s_PendingActivation.Add(go);
            }
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            return s_GameObjects.Where(go => !go.m_Destroyed).ToArray();
        }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactiveAndAssets)
        {
            IEnumerable<GameObject> all = includeInactiveAndAssets ? s_GameObjects.Concat(s_Assets) : s_GameObjects;
            foreach (GameObject go in all.ToArray())
            {
                if (go.m_Destroyed || (!includeInactiveAndAssets && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static Component CreateComponent(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo ctor = type.GetConstructor(flags, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                return (Component)ctor.Invoke(null);
            }
            foreach (ConstructorInfo c in type.GetConstructors(flags))
            {
                ParameterInfo[] ps = c.GetParameters();
                if (ps.All(p => p.HasDefaultValue))
                {
                    return (Component)c.Invoke(ps.Select(p => p.DefaultValue).ToArray());
                }
            }
            return (Component)RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.m_GameObject;
            if (c is MonoBehaviour mb && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
            }
            if (go.m_IsAsset || !go.activeInHierarchy)
            {
                return;
            }
            if (s_DeferDepth > 0)
            {
                if (!s_PendingActivation.Contains(go))
                {
                    s_PendingActivation.Add(go);
                }
                return;
            }
            Activate(c);
        }

        internal static void BeginDeferredActivation()
        {
            s_DeferDepth++;
        }

        internal static void EndDeferredActivation()
        {
            if (--s_DeferDepth > 0)
            {
                return;
            }
            while (s_PendingActivation.Count > 0)
            {
                GameObject[] pending = s_PendingActivation.ToArray();
                s_PendingActivation.Clear();
                foreach (GameObject go in pending)
                {
                    if (!go.m_Destroyed && go.activeInHierarchy)
                    {
                        foreach (Component c in go.m_Components.ToArray())
                        {
                            Activate(c);
                        }
                    }
                }
            }
        }

        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null);
            }
            if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableCalled = true;
                CallMessage(mb, "OnEnable", null);
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    s_StartQueue.Add(mb);
                }
            }
        }

        static void Deactivate(MonoBehaviour mb, bool objectInactive)
        {
            if (mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                CallMessage(mb, "OnDisable", null);
            }
            if (objectInactive)
            {
                StopCoroutines(mb);
            }
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.m_IsAsset || go.m_Destroyed)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && s_DeferDepth > 0)
            {
                s_PendingActivation.Add(go);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!active && c is MonoBehaviour mb)
                {
                    Deactivate(mb, true);
                }
                else if (active && s_DeferDepth == 0)
                {
                    Activate(c);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    RefreshActivation(child.gameObject);
                }
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.m_GameObject == null || mb.m_GameObject.m_IsAsset || mb.m_Destroyed)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                if (mb.m_Awoken && s_DeferDepth == 0)
                {
                    Activate(mb);
                }
            }
            else
            {
                Deactivate(mb, false);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + delay));
        }

        static void RunDestroys()
        {
            foreach (var entry in s_DestroyQueue.ToArray())
            {
                if (entry.Value <= Time.s_Time)
                {
                    s_DestroyQueue.Remove(entry);
                    if (!entry.Key.m_Destroyed)
                    {
                        DestroyNow(entry.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                {
                    var all = new List<GameObject>();
                    CollectHierarchy(go, all);
                    if (go.activeInHierarchy)
                    {
                        foreach (GameObject g in all)
                        {
                            foreach (MonoBehaviour mb in g.m_Components.OfType<MonoBehaviour>().ToArray())
                            {
                                Deactivate(mb, true);
                            }
                        }
                    }
                    foreach (GameObject g in all)
                    {
                        foreach (Component c in g.m_Components.ToArray())
                        {
                            FinishComponent(c);
                        }
                        g.m_Destroyed = true;
                    }
                    if (go.transform.m_Parent != null)
                    {
                        go.transform.m_Parent.m_Children.Remove(go.transform);
                    }
                    s_GameObjects.RemoveAll(g => g.m_Destroyed);
                    s_Assets.RemoveAll(g => g.m_Destroyed);
                    break;
                }
                case Transform _:
                    Debug.LogError("Destroying the transform component is not allowed.");
                    break;
                case Component c:
                    if (c is MonoBehaviour mb2)
                    {
                        Deactivate(mb2, true);
                    }
                    FinishComponent(c);
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void CollectHierarchy(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                CollectHierarchy(child.gameObject, all);
            }
        }

        static void FinishComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Awoken)
                {
                    CallMessage(mb, "OnDestroy", null);
                }
                StopCoroutines(mb);
            }
            c.m_Destroyed = true;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    .OrderBy(m => m.GetParameters().Length)
                    .FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[(type, name)] = found;
            return found;
        }

        static bool CallMessage(MonoBehaviour mb, string name, object argument)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            if (method == null)
            {
                return false;
            }
            object result = Invoke(mb, method, argument);
            if (result is IEnumerator routine)
            {
                StartCoroutine(mb, routine);
            }
            return true;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo method, object argument)
        {
            try
            {
                ParameterInfo[] ps = method.GetParameters();
                return method.Invoke(mb, ps.Length == 0 ? null : new[] { argument ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) });
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                ReportException(e);
            }
            return null;
        }

        // Sends a message to every script on the object, disabled ones too, as Unity's SendMessage does.
        internal static bool SendMessageTo(GameObject go, string name, object argument)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.m_Destroyed)
                {
                    received |= CallMessage(mb, name, argument);
                }
            }
            return received;
        }

        static void ReportException(Exception e)
        {
            ExceptionCount++;
            Debug.LogException(e);
        }

        internal static void WriteLog(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type == LogType.Log ? "" : "[" + type.ToString().ToLowerInvariant() + "] ";
            Console.WriteLine(prefix + text);
            LogWritten?.Invoke(type, text);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_LastFrame = Time.s_FrameCount;
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e);
                    break;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                co.m_Waiting = top.Current;
                return;
            }
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void ResumeCoroutines(Func<object, bool> phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !phase(co.m_Waiting))
                {
                    continue;
                }
                // A coroutine resumes at most once per frame unless it waits for the end of the
                // frame. So one that waits on WaitForFixedUpdate is resumed after only the first
                // of several fixed steps in a frame. Unity resumes it after every fixed step.
                if (co.m_LastFrame == Time.s_FrameCount && !(co.m_Waiting is WaitForEndOfFrame))
                {
                    continue;
                }
                if (co.m_Waiting is YieldInstruction y && y.KeepWaiting())
                {
                    continue;
                }
                Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner).ToArray())
            {
                co.m_Done = true;
                s_Coroutines.Remove(co);
            }
        }
    }
}
