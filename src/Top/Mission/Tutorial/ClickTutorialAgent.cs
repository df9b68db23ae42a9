using UnityEngine.EventSystems;

namespace Brarorix.Top.Mission.Tutorial
{
/// <summary>
/// Step that passes when its element is pressed and released.
/// </summary>
public class ClickTutorialAgent : BaseTutorialAgent, IPointerDownHandler, IPointerUpHandler
{
    private bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
    }

    /// <summary>
    /// Only a release that follows a press on this element counts.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isPressed == false)
        {
            return;
        }

        isPressed = false;
        AgentProcesed();
    }
}
}
