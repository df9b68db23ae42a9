/*
 * Two-axis on-screen stick. On press and on drag it moves the thumb to the pointer and limits its
 * local offset to a circle of radius MovementRange. It then raises Horizontal and Verticle, each
 * axis divided by MovementRange. Release, end of drag and disabling recentre the thumb and raise 0
 * on both axes. PostResolved caches the thumb RectTransform and start position and must run before
 * any of these.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputJoyStick : InputCaller, IPointerDownHandler, IPointerUpHandler, IDragHandler, IEndDragHandler, IPostResolved
    {
        public Image Base;
        public Image Thumb;
        /// <summary>
        /// Must be non-zero, because CalcInput divides by it.
        /// </summary>
        public float MovementRange = 100;

        public InputType Horizontal;
        public InputType Verticle;
        
        public bool InvertX;
        public bool InvertY;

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
            // Both axes are zeroed; the input manager suppresses either event if that axis was
            // already 0.
            thumbRectTransform.localPosition = thumbStartPosition;
            RaiseInput(Horizontal, 0);
            RaiseInput(Verticle, 0);
        }

        private Vector3 CalcInput(Vector3 thumbLocalPosition)
        {
            Vector3 result = Vector3.zero;
            result.x = Mathf.Clamp(thumbLocalPosition.x, -MovementRange, MovementRange);
            result.y = Mathf.Clamp(thumbLocalPosition.y, -MovementRange, MovementRange);

            // Dividing by the range maps each clamped component to -1..1.
            result.x /= MovementRange;
            result.y /= MovementRange;

            return result;
        }

        private Vector3 CalcThumbPosition(PointerEventData data)
        {
            // The pointer position is assigned as the thumb's world position, then limited in
            // local space.
            Vector3 pos = (Vector3) data.position;
            thumbRectTransform.position = pos;
            // ClampMagnitude limits the vector's length, not each axis. A local offset of (300,
            // 400), length 500, with range 100 becomes (60, 80), giving inputs 0.6 and 0.8.
            thumbRectTransform.localPosition = Vector3.ClampMagnitude(thumbRectTransform.localPosition, MovementRange);
            return thumbRectTransform.localPosition;
        }

        private void RaiseInputs(Vector2 input)
        {
            int invertX = InvertX ? -1 : 1;
            // Each axis is inverted on its own, so InvertY alone turns (0.6, 0.8) into (0.6,
            // -0.8).
            int invertY = InvertY ? -1 : 1;
            RaiseInput(Horizontal, input.x * invertX);
            RaiseInput(Verticle, input.y * invertY);
        }
    }
}
