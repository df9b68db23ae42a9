/*
 * UI controller bean notified of opening, closing and focus changes.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Common.PanelManager.UI
{
    public interface IUIController : IBean
    {
        void OnOpen();
        void OnClose();

        void OnFocus();
        void OnFocusLost();
    }
}
