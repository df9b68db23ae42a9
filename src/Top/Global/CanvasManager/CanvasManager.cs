/*
 * Switches the game between the global menu and the scene view, keeping time scale, pause events,
 * sound, lights and cameras in step. OpenGlobalView pauses and raises PauseActivateEvent;
 * OpenSceneView resumes and raises PauseDeactivateEvent, and listeners subscribe through
 * AddListener. The scene canvas registers itself through SetSceneCanvas and is forgotten when a
 * mission scene unloads. The event controller is created in PostResolved, so raising or
 * subscribing before that fails.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.UICamera;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.Light;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.TimeScale;

namespace Brarorix.Top.Global.CanvasManager
{
    [Singleton, PostResolveDependency(typeof(ILoadSceneManager), typeof(IGlobalCanvas))]
    public class CanvasManager : UnityEngine.MonoBehaviour, ICanvasManager, IBean, IEventController<PauseEvent, PauseEventParametrs>, IPostResolved, ITimeScaleChanger
    {
        [Inject]
        private ILoadSceneManager loadSceneManager;
        [Inject]
        private IGlobalCanvas globalCanvas;
        [Inject]
        private IUICameraManager uiCameraManager;
        [Inject]
        private ITimeScaleManager timeScaleManager;
        [Inject]
        private ISoundManager soundManager;
        [Inject]
        private ILightManager lightManager;
        [Inject]
        private IGameModeManager gameModeManager;

        private ISceneCanvas sceneCanvas;
        private EventController<PauseEvent, PauseEventParametrs> eventController;
        
        public void PostResolved()
        {
            // If a mission scene is already loaded when this resolves, the menu camera and global
            // view are turned off at once.
            if (loadSceneManager.IsAnyMissionSceneLoaded())
            {
                TurnOffMenuView();
            }

            // Lets sceneCanvas be cleared when a mission scene unloads, so later view switches
            // skip it.
            loadSceneManager.AddListener<UnloadSceneEvent>(CleanUpSceneContext, EventContextType.Global);
            eventController = new EventController<PauseEvent, PauseEventParametrs>(loadSceneManager, true);
        }

        public void SetSceneCanvas(ISceneCanvas sceneCanvas)
        {
            this.sceneCanvas = sceneCanvas;
        }

        public void OpenSceneView()
        {
            gameModeManager.ContinueGame();
            timeScaleManager.Resume(this);
            TurnOffMenuView();
            // Null-conditional because there may be no registered scene canvas, or it was cleared
            // on a mission unload.
            sceneCanvas?.OpenSceneView();
            eventController.RaiseEvent<PauseDeactivateEvent>();
            soundManager.SetPause(false);
            lightManager.SwitchLight(LightType.Location);
        }

        public void OpenGlobalView(GlobalView type)
        {
            timeScaleManager.Pause(this);
            sceneCanvas?.CloseSceneView();
            globalCanvas.OpenGlobalView(type);
            uiCameraManager.SetMenuCameraState(true);
            eventController.RaiseEvent<PauseActivateEvent>();
            soundManager.SetPause(true);
            lightManager.SwitchLight(LightType.Menu);
        }

        public void AddListener<TA>(System.Action<PauseEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : PauseEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(System.Action<PauseEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : PauseEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        /// <summary>
        /// Used by both PostResolved and OpenSceneView to hide the menu camera and close the global
        /// views.
        /// </summary>
        private void TurnOffMenuView()
        {
            uiCameraManager.SetMenuCameraState(false);
            globalCanvas.CloseGlobalView();
        }

        private void CleanUpSceneContext(SceneEventParametrs sceneEvent)
        {
            // Only mission unloads clear the reference; other scene types keep it.
            if (sceneEvent.SceneContainer.SceneType == SceneType.Mission)
            {
                sceneCanvas = null;
            }
        }
    }
}
