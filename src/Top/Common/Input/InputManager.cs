/*
 * Keeps one Input per InputType other than None and routes raises and subscriptions to it by the
 * enum's int value. Float raises are clamped to [-1, 1] and logical ones map to 1 or 0. A raise
 * equal to the channel's last value is dropped, so subscribers hear only changes. The array is
 * built in PostResolved or on first subscribe; the raise and unsubscribe paths don't build it and
 * need one of those to have run first. It also stores the standalone flag that InputCaller reads.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using Input = Brarorix.Top.Common.Input.Input;
using Object = System.Object;

namespace Brarorix.Top.Common.Input
{
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager))]
    public class InputManager : MonoBehaviour, IInputManager, IPostResolved
    {
        private Input[] inputs;
        private bool useStandaloneInputs;

        public void PostResolved()
        {
            if (inputs == null || inputs.Length == 0)
            {
                FillInputsArray();
            }
        }

        public bool GetStandaloneInputsStatus()
        {
            return useStandaloneInputs;
        }

        public void SetStandaloneInputsStatus(bool status)
        {
            useStandaloneInputs = status;
        }

        public void SubscribeToInputEvent(InputType type, Action<float> action, bool callWithLastInput = false)
        {
            if (inputs == null || inputs.Length == 0)
            {
                FillInputsArray();
            }

            // Slot i holds the i-th non-None value in Enum.GetValues order, so (int)type finds its
            // own channel only when its numeric value equals that position.
            inputs[(int) type].Subscribe(action, callWithLastInput);
        }

        public void UnsubscribeFromInputEvent(InputType type, Action<float> action)
        {
            inputs[(int) type].Unsubscribe(action);
        }

        public void RaiseInputEvent(InputType type, float value)
        {
            // Example: 3 becomes 1 and -3 becomes -1; raising 1 twice in a row calls subscribers
            // only once.
            float valueClamped = Mathf.Clamp(value, -1, 1);
            Input input = inputs[(int) type];
            if (valueClamped != input.GetLastValue())
            {
                input.Raise(valueClamped);
            }
        }

        public void RaiseLogicalInputEvent(InputType type, bool value)
        {
            float valueF = value ? 1f : 0f;
            Input input = inputs[(int) type];
            // true after true, or false after a float raise of 0, does not notify anyone.
            if (valueF != input.GetLastValue())
            {
                input.Raise(valueF);
            }
        }

        private void FillInputsArray()
        {
            // One slot fewer than the enum has values leaves out None; the i < Length check stops
            // the loop from writing past the end.
            inputs = new Input[Enum.GetValues(typeof(InputType)).Length - 1];
            int i = 0;
            foreach (InputType type in Enum.GetValues(typeof(InputType)))
            {
                if (type != InputType.None && i < inputs.Length)
                {
                    inputs[i++] = new Input(type);
                }
            }
        }
    }
}
