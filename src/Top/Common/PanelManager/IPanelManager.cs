/*
 * Panel manager contract: views open, optionally with a path, and close; the current content view
 * and popup state can be queried; and UI is hidden per hider.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Common.PanelManager
{
    public interface IPanelManager : IBean
    {
        void OpenPanel(IView view);
        void OpenPanel(IView view, string path);
        void ClosePanel(IView view);

        IView GetCurrentOpenedContentView();

        bool IsHaveOpenedPopup();
        void HideUI(IUIHider hider);
        void UnhideUI(IUIHider hider);
    }
}
