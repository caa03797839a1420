// The host's side of the engine stand-in: the frame loop, messages found by name, coroutines, Invoke,
// deferred destroys and scene loading. Only the host (the player program, tests) calls the public members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
        internal static Action fixedStepHook, beforeUpdateHook, endFrameHook, resetHook;
        internal static Action pendingSceneLoad;

        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        public static readonly List<string> buildScenes = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static bool logToConsole = true;

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Unregister(GameObject go) => objects.Remove(go);
        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed).ToArray();

        public static GameObject NewPrefab(string name, params Type[] components)
        {
            var go = new GameObject(name, true);
            foreach (var t in components) go.AddComponent(t);
            return go;
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); pendingStart.Clear(); errors.Clear();
            pendingSceneLoad = null;
            sceneBuilders.Clear(); buildScenes.Clear();
            Time.ResetClock();
            Application.quitRequested = false;
            SceneManagement.SceneManager.activeName = "";
            resetHook?.Invoke();
        }

        public static void Step(float dt = 1f / 60f)
        {
            Time.BeginFrame(dt);
            RunStarts();
            float target = Time.time + Time.deltaTime;
            float frameDelta = Time.deltaTime;
            float fixedEnd = Mathf.Min(target, Time.fixedTime + Time.maximumDeltaTime);
            while (frameDelta > 0f && Time.fixedTime + Time.fixedDeltaTime <= fixedEnd + 1e-5f)
            {
                Time.BeginFixed();
                ForEachBehaviour("FixedUpdate");
                fixedStepHook?.Invoke();
                ResumeCoroutines(c => c.wait is WaitForFixedUpdate);
            }
            Time.EndFixed(target, frameDelta);
            RunStarts();
            beforeUpdateHook?.Invoke();
            ForEachBehaviour("Update");
            RunInvokes();
            ResumeCoroutines(c => !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame));
            ForEachBehaviour("LateUpdate");
            ResumeCoroutines(c => c.wait is WaitForEndOfFrame);
            // Deferred destroys run here only after the WaitForEndOfFrame coroutines, whereas
            // Unity finishes delayed destruction before rendering, so in Unity those coroutines
            // already find the objects gone.
            RunDestroys();
            var load = pendingSceneLoad;
            pendingSceneLoad = null;
            load?.Invoke();
            endFrameHook?.Invoke();
        }

        public static void Run(float seconds, float dt = 1f / 60f)
        {
            float end = Time.realtimeSinceStartup + seconds - 1e-5f;
            while (Time.realtimeSinceStartup < end) Step(dt);
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f, float dt = 1f / 60f)
        {
            float end = Time.realtimeSinceStartup + maxSeconds;
            while (!condition())
            {
                if (Time.realtimeSinceStartup >= end) return false;
                Step(dt);
            }
            return true;
        }

        static IEnumerable<Behaviour> ActiveBehaviours() =>
            objects.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>()).ToArray();

        static void ForEachBehaviour(string message)
        {
            foreach (var b in ActiveBehaviours())
                if (b.started && b.isActiveAndEnabled) Invoke(b, message, null, false);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (var b in batch)
                {
                    if (b.started || b.destroyed) continue;
                    if (!b.isActiveAndEnabled) continue;
                    b.started = true;
                    Invoke(b, "Start", null, true);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Awaken(c);
            }
            foreach (Transform child in go.transform) Activate(child.gameObject);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || c.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Invoke(b, "Awake", null, false);
            }
            if (b.enabledValue && !b.onEnabledCalled && b.gameObject.activeInHierarchy && !b.destroyed) Enable(b);
        }

        internal static void Enable(Behaviour b)
        {
            b.onEnabledCalled = true;
            if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
            Invoke(b, "OnEnable", null, false);
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.onEnabledCalled) return;
            b.onEnabledCalled = false;
            Invoke(b, "OnDisable", null, false);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is Behaviour b)
                {
                    Disable(b);
                    if (b is MonoBehaviour) StopAll(b);
                }
            foreach (Transform child in go.transform) Deactivate(child.gameObject);
        }

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
            return methods[(type, name)] = list.ToArray();
        }

        internal static object Call(object target, string name, object value)
        {
            var candidates = Methods(target.GetType(), name);
            MethodInfo m = candidates.FirstOrDefault(x => x.GetParameters().Length == 1 && (value == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(value)))
                ?? candidates.FirstOrDefault(x => x.GetParameters().Length == 0)
                ?? candidates.FirstOrDefault();
            if (m == null) return null;
            var ps = m.GetParameters();
            // A call without a value to a method taking a value type passes that type's default
            // here; Unity instead reports an error that the function requires a parameter.
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static bool Invoke(object target, string name, object value, bool startCoroutine)
        {
            if (Methods(target.GetType(), name).Length == 0) return false;
            object result = Call(target, name, value);
            if (startCoroutine && result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.readyFrame = Time.frameCount + 1;
                // As Unity queues a yielded coroutine behind those already waiting, resumption follows the order of the yields.
                coroutines.Remove(c);
                coroutines.Add(c);
                if (y is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case WaitForSeconds _: return Time.time >= c.resumeAt - 1e-5f && Time.frameCount >= c.readyFrame;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                case WaitForFixedUpdate _: case WaitForEndOfFrame _: return true;
                default: return Time.frameCount >= c.readyFrame;
            }
        }

        static void ResumeCoroutines(Func<Coroutine, bool> phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !phase(c)) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c)) Advance(c);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToArray()) Finish(c);
        }

        internal static void StopAll(Component owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner).ToArray()) Finish(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) => invokes.Add((owner, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (Time.time < inv.due - 1e-5f || !inv.owner.gameObject.activeInHierarchy) continue;
                int index = invokes.IndexOf(inv);
                if (index < 0) continue;
                if (inv.repeat > 0f) invokes[index] = (inv.owner, inv.method, inv.due + inv.repeat, inv.repeat);
                else invokes.RemoveAt(index);
                // A name with no matching method is skipped silently here; Unity's Invoke logs
                // that the method couldn't be called.
                Invoke(inv.owner, inv.method, null, false);
            }
        }

        internal static void QueueDestroy(Object obj, float t) => destroys.Add((obj, Time.time + t));

        static void RunDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (Time.time < d.due - 1e-5f) continue;
                destroys.Remove(d);
                if (Object.IsAlive(d.obj)) d.obj.DestroyNow();
            }
        }

        internal static void UnloadScene()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keptOnLoad && !go.prefab) go.DestroyNow();
        }

        internal static void LogError(string message)
        {
            errors.Add(message);
            if (logToConsole) Console.Error.WriteLine(message);
        }
    }
}
