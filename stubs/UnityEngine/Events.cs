// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent
// (inspector or prefab) calls, which target an object and a method by name and survive Instantiate.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    /// <summary>
    /// UnityEvent runs its persistent calls, resolved by method name through reflection, before its
    /// runtime listeners.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool hasArgument;
        public string argument;
        public string argumentType;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName, object argument)
        {
            m_PersistentCalls.Add(new PersistentCall
            {
                target = target,
                methodName = methodName,
                hasArgument = argument != null,
                argument = Convert.ToString(argument, System.Globalization.CultureInfo.InvariantCulture),
                argumentType = argument?.GetType().FullName,
            });
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                object[] values = call.hasArgument
                    ? new[] { Convert.ChangeType(call.argument, Type.GetType(call.argumentType), System.Globalization.CultureInfo.InvariantCulture) }
                    : args;
                // Picks the first instance method of that name, preferring one whose parameter
                // count matches, whereas Unity looks the method up by its exact argument types.
                MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(x => x.Name == call.methodName)
                    .OrderBy(x => x.GetParameters().Length == values.Length ? 0 : 1)
                    .First();
                try
                {
                    m.Invoke(call.target, m.GetParameters().Length == 0 ? null : values);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}
