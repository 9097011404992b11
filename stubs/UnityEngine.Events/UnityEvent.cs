// Stand-in for the engine's UnityEngine.Events: UnityAction delegates and UnityEvent with runtime
// listeners (AddListener/RemoveListener/RemoveAllListeners/Invoke) and persistent calls (the
// inspector-wired ones, kept by Instantiate), called persistent first, then runtime, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>An inspector-wired call: a method of a target object by name, with a fixed argument
    /// or (when none is given and the method takes the event's arguments) the event's own.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;
        public bool hasArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null || string.IsNullOrEmpty(methodName)) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == methodName).ToArray();
            foreach (var m in methods)
            {
                var ps = m.GetParameters();
                if (hasArgument)
                {
                    if (ps.Length == 1 && (argument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(argument))) { Call(m, new[] { argument }); return; }
                }
                else if (ps.Length == eventArgs.Length && ps.Length > 0 && ps.Select((p, i) => eventArgs[i] == null || p.ParameterType.IsInstanceOfType(eventArgs[i])).All(x => x)) { Call(m, eventArgs); return; }
            }
            var none = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (none != null && !hasArgument) { Call(none, null); return; }
            Debug.LogError("Invalid persistent call: " + target.GetType().Name + "." + methodName);
        }

        void Call(MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> runtimeCalls = new List<Delegate>();
        PersistentCall[] m_PersistentCalls = new PersistentCall[0];

        protected void AddCall(Delegate call) { if (call != null) runtimeCalls.Add(call); }
        protected void RemoveCall(Delegate call) => runtimeCalls.RemoveAll(d => d.Equals(call));
        public void RemoveAllListeners() => runtimeCalls.Clear();

        public int GetPersistentEventCount() => m_PersistentCalls.Length;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;

        /// <summary>Host side: wires a call as the inspector would (kept by Instantiate, not removed by
        /// RemoveAllListeners). With no argument, a method taking the event's arguments gets them.</summary>
        public void AddPersistentCall(Object target, string methodName) =>
            m_PersistentCalls = m_PersistentCalls.Append(new PersistentCall { target = target, methodName = methodName }).ToArray();
        public void AddPersistentCall(Object target, string methodName, object argument) =>
            m_PersistentCalls = m_PersistentCalls.Append(new PersistentCall { target = target, methodName = methodName, argument = argument, hasArgument = true }).ToArray();

        protected void InvokeAll(object[] args, Action<Delegate> callRuntime)
        {
            foreach (var p in m_PersistentCalls.ToArray()) p.Invoke(args);
            foreach (var d in runtimeCalls.ToArray()) callRuntime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(new object[0], d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }
}
