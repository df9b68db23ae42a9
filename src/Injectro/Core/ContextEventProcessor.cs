/*
 * Queues callbacks per GameObject, each paired with the bean it will be handed back, until
 * InvokeEvents for that object fires and drops them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Injectro.Core
{
    /// <summary>
    /// Holds one-shot events per object: InvokeEvents calls the object's events once, in the order
    /// they were added, and forgets them.
    /// </summary>
    public class ContextEventProcessor
    {
        public delegate void ContextEvent(GameObject returningObject, IBean returningBean);

        private readonly Dictionary<GameObject, List<KeyValuePair<ContextEvent, IBean>>> events = new Dictionary<GameObject, List<KeyValuePair<ContextEvent, IBean>>>();

        public void AddEvent(GameObject gameObject, ContextEvent contextEvent, IBean bean)
        {
            List<KeyValuePair<ContextEvent, IBean>> objectEvents;
            if (!events.TryGetValue(gameObject, out objectEvents))
            {
                objectEvents = new List<KeyValuePair<ContextEvent, IBean>>();
                events.Add(gameObject, objectEvents);
            }
            objectEvents.Add(new KeyValuePair<ContextEvent, IBean>(contextEvent, bean));
        }

        public void InvokeEvents(GameObject gameObject)
        {
            List<KeyValuePair<ContextEvent, IBean>> objectEvents;
            // An object with no pending events makes the call do nothing.
            if (!events.TryGetValue(gameObject, out objectEvents))
            {
                return;
            }
            // The entry is removed before any callback runs, so a callback that adds an event for
            // the same object starts a fresh list that waits for the next InvokeEvents, and the
            // list being iterated never changes mid-loop.
            events.Remove(gameObject);
            foreach (var pair in objectEvents)
            {
                pair.Key(gameObject, pair.Value);
            }
        }
    }
}
