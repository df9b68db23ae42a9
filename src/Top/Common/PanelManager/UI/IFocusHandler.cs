/*
 * Receives focus gained and lost notifications.
 */
namespace Brarorix.Top.Common.PanelManager.UI
{
    public interface IFocusHandler
    {
        void OnFocus();
        void OnFocusLost();
    }
}
