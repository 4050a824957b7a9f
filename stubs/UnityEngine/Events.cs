// Stand-in for the engine's events (UnityEngine.Events): UnityAction delegates and UnityEvent lists of listeners that Invoke calls in order.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners set up in scenes or prefabs; none are written here, so the list is always empty.
        internal readonly List<Delegate> persistent = new List<Delegate>();
        readonly List<Delegate> listeners = new List<Delegate>();

        internal void CopyPersistentFrom(UnityEventBase other) { persistent.AddRange(other.persistent); }

        protected void Add(Delegate d) { listeners.Add(d); }

        protected void Remove(Delegate d)
        {
            var i = listeners.LastIndexOf(d);
            if (i >= 0) listeners.RemoveAt(i);
        }

        protected Delegate[] Listeners()
        {
            var all = new List<Delegate>(persistent);
            all.AddRange(listeners);
            return all.ToArray();
        }

        public void RemoveAllListeners() { listeners.Clear(); }

        public int GetPersistentEventCount() { return persistent.Count; }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }
        public void Invoke() { foreach (UnityAction a in Listeners()) a(); }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners()) a(arg0); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Listeners()) a(arg0, arg1); }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { Add(call); }
        public void RemoveListener(UnityAction<T0, T1, T2> call) { Remove(call); }
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Listeners()) a(arg0, arg1, arg2); }
    }
}
