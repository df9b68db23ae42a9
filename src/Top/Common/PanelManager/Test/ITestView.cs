using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Common.PanelManager.Test
{
    /// <summary>
    /// Bean type of the TestView that the panel tests resolve from the scene.
    /// </summary>
    public interface ITestView : IView
    {
    }
}
