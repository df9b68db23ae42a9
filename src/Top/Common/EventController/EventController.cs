using System;
using System.Collections.Generic;
using Brarorix.Top.Global.LoadScene;

namespace Brarorix.Top.Common.EventController
{
    /// <summary>
    /// Keeps the listeners of each exact event type in the order they were added. Scene-context
    /// listeners are dropped when the loader reports an unloaded scene, once the controller is
    /// subscribed to it (persistenceData or SubscribeOnSceneUnload).
    /// </summary>
    public class EventController<T, TS> : IEventController<T, TS> where T : BaseEvent where TS : struct
    {
        struct Listener
        {
            public Action<TS> Action;
            public EventContextType ContextType;
        }

        readonly Dictionary<Type, List<Listener>> listeners = new Dictionary<Type, List<Listener>>();
        readonly ILoadSceneManager loadSceneManager;
        bool subscribedOnSceneUnload;

        /// <summary>
        /// With persistenceData the controller outlives scenes and subscribes to the loader's
        /// unload event at once, so the loader must be given.
        /// </summary>
        public EventController(ILoadSceneManager loadSceneManager = null, bool persistenceData = false)
        {
            this.loadSceneManager = loadSceneManager;

            if (persistenceData)
            {
                SubscribeOnSceneUnload();
            }
        }

        /// <summary>
        /// From now on every unloaded scene drops the Scene-context listeners. Calling it again
        /// does nothing.
        /// </summary>
        public void SubscribeOnSceneUnload()
        {
            if (subscribedOnSceneUnload)
            {
                return;
            }

            if (loadSceneManager == null)
            {
                throw new InvalidOperationException("A scene loader is needed to drop scene listeners on unload.");
            }

            subscribedOnSceneUnload = true;
            loadSceneManager.AddListener<UnloadSceneEvent>(OnSceneUnload, EventContextType.Global);
        }

        public void AddListener<TA>(Action<TS> action, EventContextType eventContextType = EventContextType.Scene) where TA : T
        {
            if (!listeners.TryGetValue(typeof(TA), out List<Listener> list))
            {
                list = new List<Listener>();
                listeners.Add(typeof(TA), list);
            }

            list.Add(new Listener { Action = action, ContextType = eventContextType });
        }

        /// <summary>
        /// Removes the first listener added with the same action and context type.
        /// </summary>
        public void RemoveListener<TR>(Action<TS> action, EventContextType eventContextType = EventContextType.Scene) where TR : T
        {
            if (!listeners.TryGetValue(typeof(TR), out List<Listener> list))
            {
                return;
            }

            int index = list.FindIndex(l => l.ContextType == eventContextType && l.Action == action);
            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }

        /// <summary>
        /// Calls the listeners of exactly TE. A listener added or removed during the call takes
        /// effect from the next raise.
        /// </summary>
        public void RaiseEvent<TE>(TS args = default) where TE : T
        {
            if (!listeners.TryGetValue(typeof(TE), out List<Listener> list) || list.Count == 0)
            {
                return;
            }

            Listener[] snapshot = list.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                snapshot[i].Action?.Invoke(args);
            }
        }

        void OnSceneUnload(SceneEventParametrs sceneEventParametrs)
        {
            foreach (List<Listener> list in listeners.Values)
            {
                list.RemoveAll(l => l.ContextType == EventContextType.Scene);
            }
        }
    }
}
