/*
 * Declares two button-type enums with values spaced by ten, and a controller contract for interact
 * and aerostat buttons, crosshair scatter, a hit mark and screen clicks.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.DefaultUI
{
    public enum InteractButtonType
    {
        None,
        Car = 10,
    }
    public enum AerostatButtonType
    {
        None,
        Bind = 10,
        Unbind = 20
    }

    public interface IDefaultUIController : IUIController, IBean
    {
        void ToggleInteractButton(bool status);
        void ChangeInteractButtonType(InteractButtonType newType);
        void SetCrosshairScatter(float value);
        /// <summary>
        /// The argument defaults to None, the zero value, so calling it with no argument passes
        /// None.
        /// </summary>
        void ToggleAerostatButton(AerostatButtonType newType = AerostatButtonType.None);
        void ActivateHitMark();
        /// <summary>
        /// Takes a screen-space point, like IAimAssistManager.ClickedOnScreen.
        /// </summary>
        void OnScreenClick(Vector3 screenPoint);
    }
}
