// Stand-in for NGUI's EventDelegate: a call to a target's method by name (with its parameters'
// values, read off the method by reflection), or to a callback. Target and method name are
// serialized, so a delegate on a copied object calls the copy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>
    /// Holds only a plain value in this stub; NGUI's Parameter can also take its value from a named
    /// field of an object.
    /// </summary>
    public class Parameter
    {
        public object value;
        internal Type expectedType = typeof(object);
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [NonSerialized] Callback mCachedCallback;
    [NonSerialized] Parameter[] mParameters;

    public EventDelegate() { }

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
        mTarget = call.Target as MonoBehaviour;
        mMethodName = call.Method.Name;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    MethodInfo Method => mTarget == null ? null : mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

    /// <summary>One entry per parameter of the target method, whose values Execute passes on.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo m = Method;
                mParameters = m == null ? new Parameter[0] : m.GetParameters().Select(p => new Parameter { expectedType = p.ParameterType }).ToArray();
            }
            return mParameters;
        }
    }

    bool Matches(Callback call) => mCachedCallback == call || (call.Target as MonoBehaviour == mTarget && mTarget != null && call.Method.Name == mMethodName);

    public bool Execute()
    {
        if (mCachedCallback != null && (mTarget == null || mCachedCallback.Target == (object)mTarget))
        {
            mCachedCallback();
            return true;
        }
        MethodInfo m = Method;
        if (m == null) return false;
        object[] args = parameters.Select(p => p.value == null || p.expectedType.IsInstanceOfType(p.value) ? p.value : Convert.ChangeType(p.value, p.expectedType)).ToArray();
        try
        {
            m.Invoke(mTarget, args.Length == 0 ? null : args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate existing = list.FirstOrDefault(d => d.Matches(callback));
        if (existing != null) return existing;
        var ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback) => list.RemoveAll(d => d.Matches(callback)) > 0;

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}
