/*
 * Canvas contract with parameterless open and close calls for the scene view.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.CanvasManager
{
    public interface ISceneCanvas : IBean
    {
        void OpenSceneView();
        void CloseSceneView();
    }
}
