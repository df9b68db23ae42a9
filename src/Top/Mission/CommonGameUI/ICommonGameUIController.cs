/*
 * Controller contract for shared in-game UI: a scrollable selector, a screen mark with an int
 * distance, pop-up messages, a blood effect and a gate for opening the selectors.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.CommonGameUI
{ 
    public interface ICommonGameUIController : IUIController, IBean
    {
        // UI
        void RepaintScrollableSelector();
        void ScrollableSelectorSwitch(bool toRight);

        // Mark
        void SetMarkPosition(Vector3 screenPoint, int distance);
        /// <summary>
        /// Clears the mark that SetMarkPosition placed.
        /// </summary>
        void ClearMark();
        /// <summary>
        /// icon defaults to null, so a message can be sent without a sprite. The view's matching
        /// method has no default for it.
        /// </summary>
        void CreateInGameMessage(string msg, MessageType messageType, Sprite icon = null);

        // Fire ui
        void EmitUIBlood();

        //Selectors
        bool CanOpenWeaponSelectors();
    }
}
