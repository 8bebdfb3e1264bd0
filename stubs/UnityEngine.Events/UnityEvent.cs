// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvents that really call their listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // An inspector-wired call: a method on a target object (re-pointed by Instantiate) with fixed arguments or the event's own.
    [Serializable]
    internal class PersistentCall
    {
        public Object m_Target;
        public MethodInfo m_Method;
        public object[] m_Arguments;
        public Delegate m_Delegate;

        internal void Invoke(object[] eventArgs)
        {
            if (m_Delegate != null)
            {
                m_Delegate.Method.Invoke(m_Delegate.Target, BindingFlags.DoNotWrapExceptions, null, eventArgs, null);
            }
            else if (m_Target != null)
            {
                m_Method.Invoke(m_Target, BindingFlags.DoNotWrapExceptions, null, m_Arguments ?? eventArgs, null);
            }
        }
    }

    public abstract class UnityEventBase
    {
        // Persistent calls run first and survive RemoveAllListeners, as in Unity; runtime listeners are not cloned.
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        protected void Add(Delegate call)
        {
            m_Calls.Add(call);
        }

        protected void Remove(Delegate call)
        {
            m_Calls.RemoveAll(d => d.Equals(call));
        }

        protected List<Delegate> InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
            return new List<Delegate>(m_Calls);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Remove(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in InvokePersistent())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in InvokePersistent(arg0))
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}

namespace UnityEngine.Host
{
    using UnityEngine.Events;

    // Wires inspector (persistent) calls, as a scene file would: RemoveAllListeners keeps them and Instantiate re-points
    // a target inside the cloned hierarchy. A method group on a component (screen.BtnPlay) is stored as target + method.
    public static class Listeners
    {
        public static void AddPersistent(UnityEvent ev, UnityAction call)
        {
            Add(ev, call);
        }

        public static void AddPersistent<T0>(UnityEvent<T0> ev, UnityAction<T0> call)
        {
            Add(ev, call);
        }

        // A public method of target by name, called with these fixed arguments (none: the event's own arguments).
        public static void AddPersistent(UnityEventBase ev, Object target, string method, params object[] args)
        {
            foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name == method && m.GetParameters().Length == args.Length && Accepts(m.GetParameters(), args))
                {
                    ev.m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_Method = m, m_Arguments = args.Length > 0 ? args : null });
                    return;
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        static bool Accepts(ParameterInfo[] ps, object[] args)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                if (args[i] != null ? !ps[i].ParameterType.IsInstanceOfType(args[i]) : ps[i].ParameterType.IsValueType)
                {
                    return false;
                }
            }
            return true;
        }

        static void Add(UnityEventBase ev, System.Delegate call)
        {
            Object target = call.Target as Object;
            ev.m_PersistentCalls.Add(target != null && !call.Method.IsStatic
                ? new PersistentCall { m_Target = target, m_Method = call.Method }
                : new PersistentCall { m_Delegate = call });
        }
    }
}
