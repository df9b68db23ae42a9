/*
 * Declares a panel-type enum and a view contract made of toggles and setters for buttons, the
 * crosshair, the right panel and the hit mark.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.DefaultUI
{
    /// <summary>
    /// Numbered 0 to 2 in declaration order, so Walking is the default value.
    /// </summary>
    public enum RightControllPanelType
    {
        Walking,
        Swimming,
        Ragdoll
    }

    public interface IDefaultView : IView, IBean
    {
        void ToggleInteractButton(bool status);
        void ToggleAerostatBind(bool status);
        void ToggleAerostatUnbind(bool status);
        void SetInteractButtonSprite(Sprite sprite);
        void ToggleCrosshair(bool status);
        void ChangeRightContollPanel(RightControllPanelType type);
        void SetCrosshairScatter(float value);
        /// <summary>
        /// Takes a visibility flag and an alpha together, so the caller supplies the opacity on
        /// every call.
        /// </summary>
        void ControllHitMark(bool status, float alpha);
    }
}
