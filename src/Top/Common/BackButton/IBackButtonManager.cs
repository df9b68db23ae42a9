/*
 * Back-button contract: a view is registered as the back target, and clicks are reported.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Common.BackButton
{
    public interface IBackButtonManager : IBean
    {
        void SetBackPanel(IView view);
        void BackButtonClicked();
    }
}
