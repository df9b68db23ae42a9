using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.DailyTasksUIPanel
{
    /// <summary>
    /// Panel of the daily tasks, opened from the main menu.
    /// </summary>
    public interface IDailyTaskView : IView, IBean
    {
    }
}
