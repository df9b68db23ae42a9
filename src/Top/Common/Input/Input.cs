/*
 * A single input channel: it keeps the last raised value and a multicast delegate of float
 * subscribers. Raise stores the value before invoking, so subscribers reading GetLastValue see the
 * new value. Subscribe can replay the stored value to the new subscriber alone.
 */
using System;
using Brarorix.Injectro.Core;
using UnityEngine;
using Object = System.Object;

namespace Brarorix.Top.Common.Input
{
    public class Input
    {
        public InputType Type;
        private float lastValue;

        private Action<float> actions;

        public Input(InputType type)
        {
            Type = type;
        }

        public void Raise(float value)
        {
            lastValue = value;
            actions?.Invoke(value);
        }

        public void Subscribe(Action<float> action, bool callWithLastInput)
        {
            actions += action;
            if (callWithLastInput)
            {
                // Only the new action is called; existing subscribers are not notified again.
                action(lastValue);
            }
        }

        public void Unsubscribe(Action<float> action)
        {
            // Removing a delegate that was never added leaves the list as it is.
            if (action != null && actions != null)
            {
                actions -= action;
            }
        }

        public float GetLastValue()
        {
            return lastValue;
        }
    }
}
