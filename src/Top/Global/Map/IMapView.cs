/*
 * Map view contract that shows an info panel for any IBaseMapInfo and closes it.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.Map
{
    public interface IMapView : IView, IBean
    {
        void ShowInfoPanel(IBaseMapInfo info);
        void CloseInfoPanel();
    }
}
