// Stand-in for Unity's UnityEvent and UnityAction: runtime listeners plus inspector-style persistent calls (target + method name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> calls = new List<Delegate>();

        // The host's way to wire what the inspector wires: copied and remapped with the object by Instantiate.
        public void AddPersistentListener(Object target, string methodName) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistentListener(Object target, string methodName, object argument) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true });

        protected void Add(Delegate call) => calls.Add(call);

        protected void Send(params object[] args)
        {
            foreach (var p in persistentCalls.ToArray())
                if (Object.IsAlive(p.target) && !string.IsNullOrEmpty(p.methodName)) CallPersistent(p, args);
            foreach (var c in calls.ToArray())
                if (!(c.Target is Object o) || Object.IsAlive(o)) Run(() => c.DynamicInvoke(args));
        }

        static void CallPersistent(PersistentCall p, object[] eventArgs)
        {
            object[] args = p.hasArgument ? new[] { p.argument } : eventArgs;
            var methods = p.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == p.methodName).ToArray();
            MethodInfo method = methods.FirstOrDefault(m => Fits(m, args)) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null) { Debug.LogError("Persistent call " + p.methodName + " not found on " + p.target.name); return; }
            Run(() => method.Invoke(p.target, method.GetParameters().Length == 0 ? null : args));
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            if (ps.Length != args.Length) return false;
            for (int i = 0; i < ps.Length; i++)
                if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return false;
            return true;
        }

        static void Run(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        /// <summary>
        /// This stub has no RemoveListener or RemoveAllListeners, which Unity offers, so a runtime
        /// listener added here stays registered.
        /// </summary>
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Send();
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Send(arg0);
    }
}
