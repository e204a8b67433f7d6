// Stand-in for UnityEngine.Events.UnityEvent and UnityAction (Unity engine) and UnityEditor.Events.UnityEventTools
// (Unity editor: how scene and prefab data get their persistent listeners), written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added in code are runtime listeners: an Instantiate copy starts with none. Persistent calls
    // (a target object and a public method name) are data: a copy keeps them, aimed at the copied targets.
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        internal class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool dynamic;
        }

        List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        List<Delegate> calls;
        protected List<Delegate> Calls => calls ??= new List<Delegate>();
        protected Delegate[] Snapshot() => Calls.ToArray();
        protected void Add(Delegate d) { if (d != null) Calls.Add(d); }
        protected void Remove(Delegate d) => Calls.Remove(d);
        public void RemoveAllListeners() => Calls.Clear();

        internal void AddPersistent(Delegate call, bool dynamic)
        {
            if (call.Target is not Object target || !call.Method.IsPublic)
                throw new ArgumentException("A persistent listener must be a public method of a UnityEngine.Object.");
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, dynamic = dynamic });
        }

        // Persistent calls run first, then the runtime listeners.
        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall c in m_PersistentCalls.ToArray())
            {
                if (!c.target) continue;
                object[] pass = c.dynamic ? args : Array.Empty<object>();
                // A null argument is typed as object here. A dynamic listener whose parameter has
                // a narrower type is then not found and is skipped with a warning, whereas Unity
                // resolves the method from the parameter type stored with the call and still
                // invokes it.
                Type[] types = Array.ConvertAll(pass, a => a?.GetType() ?? typeof(object));
                MethodInfo m = c.target.GetType().GetMethod(c.methodName, BindingFlags.Instance | BindingFlags.Public, null, types, null);
                if (m == null) Debug.LogWarning($"Missing method {c.methodName} on {c.target.name}");
                else m.Invoke(c.target, pass);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokePersistent(); foreach (UnityAction c in Snapshot()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in Snapshot()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (UnityAction<T0, T1> c in Snapshot()) c(arg0, arg1); }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call) => unityEvent.AddPersistent(call, false);
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call) => unityEvent.AddPersistent(call, true);
    }
}
