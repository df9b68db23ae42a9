/*
 * Scene-side canvas that shows the in-game views and camera, and remembers which control panel was
 * open when the global menu covered it. It registers itself with the canvas manager on resolve,
 * starts with the scene camera off, and opens the scene view when a location scene finishes
 * loading.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.DefaultUI;

namespace Brarorix.Top.Global.CanvasManager
{
    [Singleton]
    public class SceneCanvas : UnityEngine.MonoBehaviour, ISceneCanvas, IBean, IPostResolved
    {
        [Inject]
        private ILoadSceneManager loadSceneManager;
        [Inject]
        private ICanvasManager canvasManager;
        [Inject]
        private IPanelManager panelManager;
        [Inject]
        private IDefaultView defaultView;
        [Inject]
        private ICommonGameView commonGameView;
        [Inject]
        private ICameraManager cameraManager;

        private IView previousControlPanel;
        
        public void PostResolved()
        {
            if (null != transform.parent)
            {
                throw new System.Exception("Canvas should be root object");
            }

            // This is how CanvasManager gets the scene canvas it opens and closes.
            canvasManager.SetSceneCanvas(this);

            cameraManager.SetCameraState(false);
            loadSceneManager.AddListener<LoadSceneEvent>(TurnOnSceneViewAfterLocationSceneLoad);
        }

        private void TurnOnSceneViewAfterLocationSceneLoad(SceneEventParametrs sceneEvent)
        {
            if(sceneEvent.SceneContainer.SceneType == SceneType.Location)
            {
                OpenSceneView();
            }
        }

        public void OpenSceneView()
        {
            gameObject.SetActive(true);
            commonGameView.Open();

            // Reopens the panel saved by the last CloseSceneView; before any close, the default
            // view is shown.
            if (previousControlPanel != null)
            {
                previousControlPanel.Open();
            }
            else
            {
                defaultView.Open();
            }

            cameraManager.SetCameraState(true);
        }

        public void CloseSceneView()
        {
            gameObject.SetActive(false);
            commonGameView.Close();

            // Saved before closing so OpenSceneView can restore the same control panel.
            previousControlPanel = panelManager.GetCurrentOpenedContentView();
            previousControlPanel.Close();

            cameraManager.SetCameraState(false);
        }
    }
}
