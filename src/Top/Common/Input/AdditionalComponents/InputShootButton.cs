/*
 * Shoot button that also drives a linked touch pad. Pressing forwards the same pointer event to
 * TouchPad as a drag. Releasing forwards an end-drag before the button's own release, which raises
 * false because RaiseOnUp is true.
 */
using UnityEngine.EventSystems;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputShootButton : InputButton
    {
        public InputTouchPad TouchPad;

        /// <summary>
        /// These defaults apply when the component is created; values serialized on the component
        /// in a scene or prefab replace them on load.
        /// </summary>
        public InputShootButton()
        {
            Type = InputType.Shoot;
            RaiseOnUp = true;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ExecuteEvents.dragHandler(TouchPad, eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            ExecuteEvents.endDragHandler(TouchPad, eventData);
            base.OnPointerUp(eventData);
        }
    }
}
