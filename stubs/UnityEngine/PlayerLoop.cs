// Stand-in for the Unity player loop: the lifecycle messages (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationQuit) in Unity's order, coroutines,
// delayed Destroy and scene changes, at a fixed 30 frames a second of game time. The host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const int FramesPerSecond = 30;

        static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Component> updatables = new List<Component>();
        static readonly List<Component> pendingStarts = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<GameObject> pendingActivation = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly string[] updateMessages = { "FixedUpdate", "Update", "LateUpdate", "OnGUI" };
        static int buildDepth;
        static bool inEndOfFrame, quitDone;

        /// <summary>Per-frame hooks for the other stand-ins (tweens, timers, physics).</summary>
        public static event Action FixedStepped, Updated, Resetting;
        public static bool QuitRequested { get; internal set; }

        internal static IEnumerable<GameObject> Roots() => roots.Select(t => t.gameObject).ToArray();
        internal static IEnumerable<GameObject> AllLiveObjects() => roots.ToArray().SelectMany(t => t.gameObject.SelfAndDescendants(true)).ToArray();
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go.transform)) roots.Add(go.transform); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go.transform);
        internal static List<Transform> RootTransforms => roots;

        /// <summary>Runs build; the objects it makes wake (Awake, OnEnable) together when it returns.</summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildDepth--; }
            if (buildDepth > 0) return;
            GameObject[] woken = pendingActivation.ToArray();
            pendingActivation.Clear();
            foreach (GameObject go in woken) ActivateTree(go);
        }

        internal static void MakeLive(GameObject root)
        {
            foreach (GameObject go in root.SelfAndDescendants(true)) go.live = true;
            if (root.transform.parent == null) AddRoot(root);
            Wake(root);
        }

        static void Wake(GameObject go)
        {
            if (buildDepth > 0) pendingActivation.Add(go);
            else ActivateTree(go);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            if (!go.live || go.destroyed || wasActive == go.activeInHierarchy) return;
            if (go.activeInHierarchy) Wake(go);
            else DeactivateTree(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!c.gameObject.live || !c.gameObject.activeInHierarchy) return;
            if (buildDepth > 0) pendingActivation.Add(c.gameObject);
            else ActivateComponent(c);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Enable(b);
            else Disable(b);
        }

        static void ActivateTree(GameObject go)
        {
            if (go.destroyed || !go.live || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                ActivateComponent(c);
                if (!go.activeInHierarchy || go.destroyed) return;
            }
            foreach (Transform child in go.transform.children.ToArray()) ActivateTree(child.gameObject);
        }

        static void ActivateComponent(Component c)
        {
            if (c.destroyed || c is Transform) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            if (c.IsEnabled && !c.destroyed && !c.enabledNotified && c.gameObject.activeInHierarchy) Enable(c);
        }

        static void Enable(Component c)
        {
            if (c.enabledNotified) return;
            c.enabledNotified = true;
            if (updateMessages.Any(m => FindMethod(c.GetType(), m) != null)) updatables.Add(c);
            if (!c.started && !c.startQueued)
            {
                c.startQueued = true;
                pendingStarts.Add(c);
            }
            Call(c, "OnEnable");
        }

        static void Disable(Component c)
        {
            if (!c.enabledNotified) return;
            c.enabledNotified = false;
            updatables.Remove(c);
            Call(c, "OnDisable");
        }

        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Disable(c);
            foreach (Coroutine co in coroutines.Where(co => co.owner.gameObject == go).ToArray()) Stop(co);
            foreach (Transform child in go.transform.children.ToArray()) DeactivateTree(child.gameObject);
        }

        internal static void QueueDestroy(Object o, float t) => destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.live && go.activeInHierarchy) DeactivateTree(go);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                else RemoveRoot(go);
            }
            else if (o is Component c)
            {
                // Destroying a Transform is silently ignored in this stub; Unity also refuses to
                // destroy it but logs an error saying to destroy the GameObject instead.
                if (c is Transform) return;
                Disable(c);
                if (c.awoken) Call(c, "OnDestroy");
                Discard(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.awoken && !c.destroyed) Call(c, "OnDestroy");
            }
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components) Discard(c);
            go.destroyed = true;
        }

        static void Discard(Component c)
        {
            c.destroyed = true;
            updatables.Remove(c);
            foreach (Coroutine co in coroutines.Where(co => co.owner == c).ToArray()) Stop(co);
        }

        // ---- frames ----

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Frame();
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.RoundToInt(seconds * FramesPerSecond));

        public static void Frame()
        {
            // In this stub every frame advances game time by exactly 1/30 s, however long the
            // frame really took, while Unity's deltaTime follows the real time of each frame.
            Time.BeginFrame(1f / FramesPerSecond);
            foreach (Component c in pendingStarts.ToArray())
            {
                pendingStarts.Remove(c);
                c.startQueued = false;
                if (c.destroyed || !c.enabledNotified || c.started) continue;
                c.started = true;
                if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                CallAll("FixedUpdate");
                FixedStepped?.Invoke();
                Resume(typeof(WaitForFixedUpdate));
                Time.EndFixedStep();
            }
            CallAll("Update");
            Resume(null);
            Updated?.Invoke();
            CallAll("LateUpdate");
            GUI.BeginFrame();
            // In this stub OnGUI runs once per frame, while Unity calls it several times a frame,
            // once for each GUI event such as layout and repaint.
            CallAll("OnGUI");
            GUI.EndFrame();
            inEndOfFrame = true;
            Resume(typeof(WaitForEndOfFrame));
            inEndOfFrame = false;
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.Value > Time.time) continue;
                destroyQueue.Remove(entry);
                if (!entry.Key.destroyed) DestroyNow(entry.Key);
            }
            SceneManagement.SceneManager.ProcessPendingLoad();
            Input.EndFrame();
        }

        static void CallAll(string message)
        {
            foreach (Component c in updatables.ToArray())
            {
                if (c.destroyed || !c.enabledNotified || !c.started) continue;
                GUI.drawing = c;
                Call(c, message);
            }
        }

        /// <summary>Sends a message to every awake component of the live objects that are active.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (GameObject go in AllLiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c.awoken && !c.destroyed) Call(c, message, args);
                }
            }
        }

        /// <summary>Application quit: OnApplicationQuit everywhere, PlayerPrefs saved, every object destroyed.</summary>
        public static void Quit()
        {
            if (quitDone) return;
            quitDone = true;
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            DestroyAll();
            QuitRequested = true;
        }

        /// <summary>Destroys every object and clears the loop, time, input and caches (tests start from here).</summary>
        public static void Reset()
        {
            DestroyAll();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingStarts.Clear();
            pendingActivation.Clear();
            updatables.Clear();
            buildDepth = 0;
            QuitRequested = quitDone = false;
            Time.Reset();
            Input.Reset();
            GUI.Reset();
            PlayerPrefs.Reload();
            Resources.ClearCache();
            SceneManagement.SceneManager.Reset();
            Resetting?.Invoke();
        }

        static void DestroyAll()
        {
            foreach (Transform root in roots.ToArray()) DestroyNow(root.gameObject);
            roots.Clear();
        }

        // ---- messages ----

        /// <summary>The most derived method of that name taking argCount arguments, else one taking none.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount = 0)
        {
            if (methods.TryGetValue((type, name + "/" + argCount), out MethodInfo cached)) return cached;
            MethodInfo exact = null, none = null;
            for (Type t = type; t != null && t != typeof(Component) && exact == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != name) continue;
                    int n = m.GetParameters().Length;
                    if (n == argCount && exact == null) exact = m;
                    else if (n == 0 && none == null) none = m;
                }
            }
            return methods[(type, name + "/" + argCount)] = exact ?? none;
        }

        internal static object Call(Component c, string message, params object[] args)
        {
            MethodInfo m = FindMethod(c.GetType(), message, args.Length);
            return m == null ? null : Invoke(c, m, args);
        }

        internal static bool SendMessageTo(Component c, string message, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), message, 1);
            if (m == null) return false;
            Invoke(c, m, new[] { value });
            return true;
        }

        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e;
                while (inner is TargetInvocationException && inner.InnerException != null) inner = inner.InnerException;
                Debug.LogException(inner, c);
                return null;
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co != null && co.owner == owner) Stop(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToArray()) Stop(c);
        }

        static void Stop(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
        }

        static void Step(Coroutine co)
        {
            while (!co.finished)
            {
                bool moved;
                try { moved = co.routine.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e, co.owner);
                    moved = false;
                }
                if (co.finished) return;
                if (!moved)
                {
                    Stop(co);
                    foreach (Coroutine waiter in co.waiters.ToArray()) Step(waiter);
                    return;
                }
                object y = co.routine.Current;
                co.waitKind = null;
                co.resumeFrame = Time.frameCount + 1;
                co.resumeTime = 0f;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.resumeTime = Time.time + w.seconds;
                        co.resumeFrame = 0;
                        return;
                    case WaitForEndOfFrame _:
                        co.waitKind = typeof(WaitForEndOfFrame);
                        co.resumeFrame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
                        return;
                    case WaitForFixedUpdate _:
                        co.waitKind = typeof(WaitForFixedUpdate);
                        co.resumeFrame = 0;
                        return;
                    case Coroutine child:
                        if (child.finished) continue;
                        co.waitKind = typeof(Coroutine);
                        child.waiters.Add(co);
                        return;
                    case IEnumerator nested:
                        Coroutine sub = StartCoroutine(co.owner, nested);
                        if (sub.finished) continue;
                        co.waitKind = typeof(Coroutine);
                        sub.waiters.Add(co);
                        return;
                    // Yielding an AsyncOperation resumes the coroutine at once within the same
                    // step in this stub, while Unity waits until the operation is done.
                    case AsyncOperation _:
                        continue;
                    default:
                        return;
                }
            }
        }

        static void Resume(Type kind)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished || co.waitKind != kind) continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    Stop(co);
                    continue;
                }
                if (Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime) Step(co);
            }
        }
    }
}
