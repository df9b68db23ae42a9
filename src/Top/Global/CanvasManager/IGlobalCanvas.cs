/*
 * Canvas contract that opens a global view by GlobalView type; closing takes no argument.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.CanvasManager
{
    public interface IGlobalCanvas : IBean
    {
        void OpenGlobalView(GlobalView type);
        void CloseGlobalView();
    }
}
