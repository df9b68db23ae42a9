/*
 * Cheat panel view whose methods are UI callbacks: two toggle handlers receive the new bool value,
 * and eight parameterless methods are click handlers.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Common.Cheat
{
    public interface ICheatView : IView, IBean
    {
        void FreezeHPValueChanged(bool value);
        void FreezeStaminaValueChanged(bool value);
        void GiveMoneyClicked();
        void GiveGemsClicked();
        void QuestCompleteClicked();
        void QuestFailClicked();
        void OpenTeleportPanelClicked();
        void DoTeleportClicked();
        void CacnelTeleportClicked();
        void ResetCopsClicked();
    }
}
