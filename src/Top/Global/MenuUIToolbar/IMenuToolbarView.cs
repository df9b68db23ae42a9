/*
 * Toolbar view contract: it toggles the go-to-menu button and switches the money and gems purchase
 * buttons between opened and closed.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.MenuUIToolbar
{
    public interface IMenuToolbarView : IView, IBean
    {
        void SetGoToMenuButtonStatus(bool status);
        void ChangeOpenMoneyIAPButton(bool isOpened);
        void ChangeOpenGemsIAPButton(bool isOpened);
    }
}
