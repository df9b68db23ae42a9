/*
 * Declares the canvas switching contract. It accepts an ISceneCanvas and opens either the scene
 * view or one of the GlobalView screens, and it is also the event controller for PauseEvent with
 * PauseEventParametrs.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.CanvasManager
{
    public enum GlobalView
    {
        Menu,
        Shop,
        Map,
        IAPCredits
    }

    public interface ICanvasManager : IBean, IEventController<PauseEvent, PauseEventParametrs>
    {
        void SetSceneCanvas(ISceneCanvas sceneCanvas);
        void OpenSceneView();
        void OpenGlobalView(GlobalView type);
    }
}
