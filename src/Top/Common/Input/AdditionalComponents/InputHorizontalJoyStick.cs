/*
 * One-axis on-screen stick. On press and on drag it slides the thumb along x only, clamped to
 * ±MovementRange, and raises Horizontal with the offset divided by MovementRange. Release, end of
 * drag and disabling snap the thumb back and raise 0. PostResolved must run before any pointer
 * event or disable, because it caches the thumb RectTransform and start position that the other
 * methods use.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputHorizontalJoyStick : InputCaller,
        IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IPostResolved
    {
        public Image Base;
        public Image Thumb;
        /// <summary>
        /// Serves as both the clamp distance and the divisor in CalcInput, so it must be non-zero.
        /// </summary>
        public float MovementRange = 100;

        public InputType Horizontal;

        public bool InvertX;

        private RectTransform thumbRectTransform;
        private Vector3 thumbStartPosition;

        public void PostResolved()
        {
            thumbRectTransform = Thumb.GetComponent<RectTransform>();
            thumbStartPosition = thumbRectTransform.localPosition;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RaiseInputs(CalcInput(CalcThumbPosition(eventData)));
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            ResetJoystickState();
        }

        public void OnDrag(PointerEventData eventData)
        {
            RaiseInputs(CalcInput(CalcThumbPosition(eventData)));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            ResetJoystickState();
        }

        private void OnDisable()
        {
            ResetJoystickState();
        }

        private void ResetJoystickState()
        {
            // Restores the position cached in PostResolved. Raising 0 lets the input manager
            // notify subscribers only if the last value was not already 0.
            thumbRectTransform.localPosition = thumbStartPosition;
            RaiseInput(Horizontal, 0);
        }

        private Vector3 CalcInput(Vector3 thumbLocalPosition)
        {
            Vector3 result = Vector3.zero;
            // Example with range 100: a thumb x of 150 clamps to 100 and becomes 1, and -50
            // becomes -0.5. y is always 0 here because CalcThumbPosition zeroes it.
            result.x = Mathf.Clamp(thumbLocalPosition.x, -MovementRange, MovementRange);
            result.y = Mathf.Clamp(thumbLocalPosition.y, -MovementRange, MovementRange);

            result.x /= MovementRange;
            result.y /= MovementRange;

            return result;
        }

        private Vector3 CalcThumbPosition(PointerEventData data)
        {
            // Maps the pointer position into this object's local space and keeps only x, so the
            // thumb cannot leave the horizontal track.
            float x = Mathf.Clamp(transform.InverseTransformPoint(data.position).x, -MovementRange, MovementRange);
            thumbRectTransform.localPosition = new Vector3(x, 0);
            return thumbRectTransform.localPosition;
        }

        private void RaiseInputs(Vector2 input)
        {
            // The Vector3 from CalcInput arrives as a Vector2 with z dropped; inverting turns 0.5
            // into -0.5.
            int invertX = InvertX ? -1 : 1;
            RaiseInput(Horizontal, input.x * invertX);
        }
    }
}
