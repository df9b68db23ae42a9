/*
 * While a pointer is down on this element and exactly two touches exist, raises each frame the
 * change in distance between the two touches; otherwise it raises 0 every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class PinchPad : InputCaller, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private InputType inputType;
        
        private bool touching;
        private float deltaMagnitudeDiff;
        
        public void OnPointerDown(PointerEventData eventData)
        {
            touching = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            touching = false;
        }

        private void Update()
        {
            if (touching && UnityEngine.Input.touchCount == 2)
            {
                var touchZero = UnityEngine.Input.GetTouch(0);
                var touchOne = UnityEngine.Input.GetTouch(1);

                // Subtracting each touch's delta gives its position in the previous frame.
                var touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                var touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                var touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Positive when the fingers move together: a previous distance of 300 and a
                // current one of 250 give 50. Spreading the fingers gives a negative value.
                deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
            }
            else
            {
                deltaMagnitudeDiff = 0;
            }
            
            // Raised every frame, zeros included, so the value drops back as soon as the pinch
            // stops.
            RaiseInput(inputType, deltaMagnitudeDiff);
        }
    }
}
