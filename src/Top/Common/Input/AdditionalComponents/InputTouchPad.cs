/*
 * Turns a drag on a UI element into per-frame horizontal and vertical input through RaiseInput,
 * and optionally turns a press and release into inputs of 1 and 0. The first drag event captures
 * its pointer. Update then reads that pointer's position every frame, divides the movement by the
 * longer screen side and raises the negated deltas. Ending that drag or disabling the component
 * releases the pointer and raises zeros on both axes.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputTouchPad : InputCaller, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        [SerializeField] private InputType downAndUpInputType = InputType.None;
        public InputType HorizontalType;
        public InputType VecrticalType;
        
        [SerializeField] private bool activeInStandalone = false;
        [Inject] private IPreferenceManager preferenceManager;
        private PointerEventData pointerData;
        private Vector3 lastPosition;
        private float maxScreenSide;

        public void OnPointerUp(PointerEventData eventData)
        {
            if (downAndUpInputType != InputType.None)
            {
                RaiseInput(downAndUpInputType, 0);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (downAndUpInputType != InputType.None)
            {
                RaiseInput(downAndUpInputType, 1);
            }
        }

        /// <summary>
        /// Only the first dragging pointer is captured; other drags are ignored until it is
        /// released.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (pointerData == null)
            {
                pointerData = eventData;
                lastPosition = pointerData.position;
            }
        }

        /// <summary>
        /// Only the end of the captured pointer's drag releases it and zeroes both axes.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            if (eventData == pointerData)
            {
                pointerData = null;
                RaiseInput(HorizontalType, 0);
                RaiseInput(VecrticalType, 0);
            }
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            // Turning off the threshold makes the drag begin at once, so movement counts from the
            // first pixel.
            eventData.useDragThreshold = false;
        }

        protected override bool DisableInStandaloneInputs()
        {
            return !activeInStandalone;
        }

        private void Awake()
        {
            // The screen size is read once, so later resizes do not change the scale.
            maxScreenSide = Mathf.Max(Screen.width, Screen.height);
        }

        private void Update()
        {
            if (pointerData == null) return;

            var currentPoint = (Vector3) pointerData.position;
            // For example, with a longer side of 1920, a 96-pixel move to the right gives 0.05,
            // which is raised as -0.05 horizontal.
            var deltaPosition = (currentPoint - lastPosition) / maxScreenSide;
            lastPosition = currentPoint;

            RaiseInput(HorizontalType, -deltaPosition.x);
            RaiseInput(VecrticalType, -deltaPosition.y);
        }

        /// <summary>
        /// Clears the capture and zeroes both axes, so no input stays held while the component is
        /// disabled.
        /// </summary>
        private void OnDisable()
        {
            pointerData = null;
            RaiseInput(HorizontalType, 0);
            RaiseInput(VecrticalType, 0);
        }
    }
}
