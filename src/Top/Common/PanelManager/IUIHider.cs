namespace Brarorix.Top.Common.PanelManager
{
    /// <summary>
    /// Marks an owner that hides the UI through IPanelManager.HideUI and shows it again with
    /// UnhideUI.
    /// </summary>
    public interface IUIHider
    {
    }
}
