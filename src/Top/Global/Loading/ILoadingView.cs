using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.Loading
{
    /// <summary>
    /// The loading screen: Open shows it while scenes load, Close hides it.
    /// </summary>
    public interface ILoadingView : IView, IPostResolved
    {
    }
}
