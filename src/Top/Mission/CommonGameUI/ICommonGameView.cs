/*
 * View contract for shared game UI. It takes ready-made sprites, strings, screen positions and
 * seconds, and exposes one count back.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.CommonGameUI
{
    public interface ICommonGameView : IView, IBean
    {
        // UI
        void SetSelectorSprites(Sprite[] sprites);
        /// <summary>
        /// Reports how many items the selector holds after SetSelectorSprites.
        /// </summary>
        int GetSelectorItemsCount();

        // Mark
        void SetMarkDistanceText(string text);
        /// <summary>
        /// Takes only a screen position. The distance text is set separately through
        /// SetMarkDistanceText, unlike the controller's combined SetMarkPosition.
        /// </summary>
        void SetMarkPosition(Vector3 screenPos);
        void ClearMark();
        /// <summary>
        /// icon has no default here, unlike in the controller, so callers must pass it even when it
        /// is null.
        /// </summary>
        void CreateInGameMessage(string msg, MessageType messageType, Sprite icon);
        void ShowLevelUpButton(bool show);
        void ToggleFreeGemsButton(bool status);

        // Fire ui
        void EmitUIBlood();

        //Quest timer BEGIN
        void ShowQuestTimer(bool show);
        /// <summary>
        /// The timer value arrives as a float number of seconds.
        /// </summary>
        void SetQuestTimer(float seconds);
        //Quest timer END

        void RewardVisualize(Sprite image, RectTransform fromTransform, bool isWeaponReward);
    }
}
