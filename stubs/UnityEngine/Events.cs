// Plain stand-in for the Unity engine: UnityEvents (listeners added in code, and calls wired in a layout).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>
    /// What the events share: the calls a layout wired (a member of an object, kept as an object
    /// reference so a copy of the prefab calls the copy), invoked before the listeners code added.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        class PersistentCall
        {
            public Object target;
            public string typeName;
            public string memberName;
            public string argument;
        }

        [SerializeField]
        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>Wires a member of target: a no-argument method, or (for an event with an argument) a one-argument method or a property.</summary>
        internal void AddPersistentListener(Object target, string memberName)
        {
            m_PersistentCalls.Add(new PersistentCall { target = target, memberName = memberName });
        }

        /// <summary>Wires a static method of type that takes one string argument.</summary>
        internal void AddPersistentListener(Type type, string methodName, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { typeName = type.AssemblyQualifiedName, memberName = methodName, argument = argument });
        }

        protected void InvokePersistent(Type argumentType, object argument)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic;
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.typeName != null)
                {
                    Type.GetType(call.typeName).GetMethod(call.memberName, flags | BindingFlags.Static, null, new[] { typeof(string) }, null)
                        .Invoke(null, new object[] { call.argument });
                    continue;
                }
                if (call.target == null)
                {
                    continue;
                }
                Type type = call.target.GetType();
                MethodInfo method = argumentType == null ? null : type.GetMethod(call.memberName, flags | BindingFlags.Instance, null, new[] { argumentType }, null);
                PropertyInfo property = argumentType == null ? null : type.GetProperty(call.memberName, flags | BindingFlags.Instance);
                if (method != null)
                {
                    method.Invoke(call.target, new[] { argument });
                }
                else if (property != null && property.CanWrite)
                {
                    property.SetValue(call.target, argument);
                }
                else
                {
                    type.GetMethod(call.memberName, flags | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(call.target, null);
                }
            }
        }
    }

    /// <summary>An event without an argument.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized]
        List<UnityAction> m_Calls;

        public void AddListener(UnityAction call)
        {
            (m_Calls = m_Calls ?? new List<UnityAction>()).Add(call);
        }

        public void Invoke()
        {
            InvokePersistent(null, null);
            if (m_Calls != null)
            {
                foreach (UnityAction call in m_Calls.ToArray())
                {
                    call();
                }
            }
        }
    }

    /// <summary>An event with one argument, calling only what a layout wired.</summary>
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void Invoke(T0 arg0)
        {
            InvokePersistent(typeof(T0), arg0);
        }
    }
}
