// Stand-in of the Unity engine: UnityEngine.Events (UnityAction and UnityEvent). Listeners added at
// run time are kept and called by Invoke in the order they were added; they are not serialized,
// so an Instantiate copy starts with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void RemoveDelegate(Delegate call) { Listeners.Remove(call); }
        protected Delegate[] Calls() { return Listeners.ToArray(); }

        public void RemoveAllListeners() { Listeners.Clear(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke()
        {
            foreach (UnityAction call in Calls()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }
        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}
