// Stand-in for NGUI's EventDelegate: one entry of an event list (a button's onClick, a toggle's
// onChange, ...). An entry calls either a C# delegate or a method named on a target behaviour,
// found by reflection and called with the entry's parameters.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>One argument of a (target, "method") entry.</summary>
    [Serializable]
    public class Parameter
    {
        public object value;

        public Parameter()
        {
        }

        public Parameter(object value)
        {
            this.value = value;
        }
    }

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] Parameter[] mParameters;
    public bool oneShot;
    [NonSerialized] Callback mCachedCallback;
    [NonSerialized] MethodInfo mMethod;

    public MonoBehaviour target { get { return mTarget; } }
    public string methodName { get { return mMethodName; } }

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
        // A named method of a behaviour is also kept by name, so copies of the list made by
        // Instantiate still reach it.
        MonoBehaviour mb = call == null ? null : call.Target as MonoBehaviour;
        if (mb != null && !call.Method.Name.Contains("<"))
        {
            mTarget = mb;
            mMethodName = call.Method.Name;
        }
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>The arguments of a (target, "method") entry: one slot per parameter of the method.</summary>
    public Parameter[] parameters
    {
        get
        {
            if (mParameters == null)
            {
                MethodInfo m = FindMethod();
                int count = m == null ? 0 : m.GetParameters().Length;
                mParameters = new Parameter[count];
                for (int i = 0; i < count; ++i)
                {
                    mParameters[i] = new Parameter();
                }
            }
            return mParameters;
        }
    }

    MethodInfo FindMethod()
    {
        if (mMethod == null && !ReferenceEquals(mTarget, null) && !string.IsNullOrEmpty(mMethodName))
        {
            for (Type t = mTarget.GetType(); t != null && mMethod == null; t = t.BaseType)
            {
                mMethod = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            }
        }
        return mMethod;
    }

    /// <summary>Calls the entry; false when it has nothing (left) to call.</summary>
    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            if (!ReferenceEquals(mTarget, null) && !mTarget)
            {
                // Its behaviour was destroyed.
                return false;
            }
            mCachedCallback();
            return true;
        }
        if (mTarget == null)
        {
            // Unset, or its target was destroyed.
            return false;
        }
        MethodInfo m = FindMethod();
        if (m == null)
        {
            Debug.LogWarning("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName);
            return false;
        }
        ParameterInfo[] infos = m.GetParameters();
        object[] args = new object[infos.Length];
        Parameter[] ps = parameters;
        for (int i = 0; i < infos.Length; ++i)
        {
            object v = i < ps.Length && ps[i] != null ? ps[i].value : null;
            Type pt = infos[i].ParameterType;
            if (v != null && !pt.IsInstanceOfType(v) && v is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
            {
                v = pt.IsEnum ? Enum.ToObject(pt, v) : Convert.ChangeType(v, pt);
            }
            args[i] = v;
        }
        try
        {
            m.Invoke(mTarget, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
        return true;
    }

    bool Calls(Callback call)
    {
        return mCachedCallback != null && mCachedCallback.Equals(call);
    }

    /// <summary>Calls every entry in order; one-shot entries are removed once called.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                del.Execute();
                // The call may have changed the list.
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    /// <summary>Adds the callback unless the list already calls it; answers its entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        foreach (EventDelegate del in list)
        {
            if (del != null && del.Calls(callback))
            {
                return del;
            }
        }
        EventDelegate entry = new EventDelegate(callback);
        entry.oneShot = oneShot;
        list.Add(entry);
        return entry;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Calls(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
