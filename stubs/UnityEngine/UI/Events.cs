// Stand-in of the Unity engine: UnityEngine.Events (UnityAction and UnityEvent). Invoke calls the
// persistent calls that a scene asset joins (a target object and its method, serialized, so an
// Instantiate copy calls its own copy of the target), then the listeners added at run time in the
// order they were added; those are not serialized, so an Instantiate copy starts with none, and
// RemoveAllListeners drops only them, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A call the asset holds: the target's method, given the fixed argument (an object
        /// or an int), the event's own argument (dynamic) or none.</summary>
        [Serializable]
        private class PersistentCall
        {
            public Object target;
            public string methodName;
            public Object argument;
            public bool dynamic;
            public bool intMode;
            public int intArgument;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> listeners = new List<Delegate>();

        private List<Delegate> Listeners { get { return listeners ?? (listeners = new List<Delegate>()); } }

        protected void AddDelegate(Delegate call) { if (call != null) Listeners.Add(call); }
        protected void RemoveDelegate(Delegate call) { Listeners.Remove(call); }
        protected Delegate[] Calls() { return Listeners.ToArray(); }

        public void RemoveAllListeners() { Listeners.Clear(); }

        internal void AddPersistentCall(Delegate call, Object argument, bool dynamic, bool intMode = false, int intArgument = 0)
        {
            var target = call.Target as Object ?? throw new ArgumentException("a persistent call needs a UnityEngine.Object target");
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = call.Method.Name, argument = argument, dynamic = dynamic,
                intMode = intMode, intArgument = intArgument });
        }

        protected void InvokePersistent(object eventArgument)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                bool takesArgument = call.dynamic || call.intMode || call.argument != null;
                var method = call.target.GetType().GetMethods().First(m => m.Name == call.methodName && m.GetParameters().Length == (takesArgument ? 1 : 0));
                method.Invoke(call.target, takesArgument ? new[] { call.dynamic ? eventArgument : call.intMode ? call.intArgument : call.argument } : null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }
        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }
        public void Invoke()
        {
            InvokePersistent(null);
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
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in Calls()) call(arg0);
        }
    }
}

namespace UnityEditor.Events
{
    using UnityEngine.Events;

    /// <summary>Stand-in of the editor's tool that joins a persistent call to an event, as a scene
    /// asset saves it: the player's scene table joins the controls to their handlers with it.</summary>
    public static class UnityEventTools
    {
        /// <summary>The handler takes the event's own argument.</summary>
        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            unityEvent.AddPersistentCall(call, null, true);
        }

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentCall(call, null, false);
        }

        /// <summary>The handler takes the object the asset names.</summary>
        public static void AddObjectPersistentListener<T>(UnityEventBase unityEvent, UnityAction<T> call, T argument) where T : UnityEngine.Object
        {
            unityEvent.AddPersistentCall(call, argument, false);
        }

        /// <summary>The handler takes the int the asset names.</summary>
        public static void AddIntPersistentListener(UnityEventBase unityEvent, UnityAction<int> call, int argument)
        {
            unityEvent.AddPersistentCall(call, null, false, true, argument);
        }
    }
}
