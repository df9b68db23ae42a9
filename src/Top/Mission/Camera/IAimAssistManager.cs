/*
 * Single-method contract that takes a screen-space point.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public interface IAimAssistManager
    {
        void ClickedOnScreen(Vector3 screenPoint);
    }
}
