/*
 * Turns a UI pointer press into an input event. A press raises true; a release raises false only
 * when RaiseOnUp is set. Disabling the component while it is held replays the release. With
 * Sensitivity 0 it sends a logical on/off event; otherwise it sends 1 or 0, which InputCaller
 * multiplies by Sensitivity.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputButton : InputCaller, IPointerDownHandler, IPointerUpHandler
    {
        public InputType Type;
        public bool RaiseOnUp;

        /// <summary>
        /// Holds the event of the press still in progress, or null once it has been released.
        /// </summary>
        private PointerEventData pointerEventData;

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            pointerEventData = eventData;
            RaiseValue(true);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (RaiseOnUp)
            {
                RaiseValue(false);
            }
            pointerEventData = null;
        }

        /// <summary>
        /// Returning false keeps buttons raising input even while standalone inputs are switched
        /// on.
        /// </summary>
        protected override bool DisableInStandaloneInputs()
        {
            return false;
        }

        private void OnDisable()
        {
            // Without this, disabling a held button would leave its last value (1 or true)
            // standing in the input manager.
            if (pointerEventData != null)
            {
                OnPointerUp(pointerEventData);
            }
        }

        private void RaiseValue(bool down)
        {
            if (Sensitivity == 0)
            {
                RaiseInput(Type, down);
            }
            else
            {
                RaiseInput(Type, down ? 1 : 0);
            }
        }
    }
}
