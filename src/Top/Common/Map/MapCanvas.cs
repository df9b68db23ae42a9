/*
 * Holds the display settings for one map view and reports its lifecycle to the injected map
 * manager. Once injection is done, PostResolved passes the RawImage to the manager. Gaining or
 * losing focus registers or unregisters this canvas with the same manager. The getters return the
 * serialized inspector values unchanged.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Map
{
    public class MapCanvas : MonoBehaviour, IPostResolved, IFocusHandler
    {
        [SerializeField] private MapCameraState preferedCameraState;
        [SerializeField] private float mapRange;
        /// <summary>
        /// Defaults to 4 when the inspector does not override it.
        /// </summary>
        [SerializeField] private float rangeToMarkSizeDivider = 4;
        [SerializeField] private bool rotateMap;
        [SerializeField] private bool drawArrowsWhenOffscreen;
        [SerializeField] private bool canScroll;
        [SerializeField] private bool canZoom;
        [SerializeField] private RawImage mapImage;

        [Inject] private IMapManager mapManager;

        public void PostResolved()
        {
            // Runs only after injection, so mapManager is already set here.
            mapManager.InitMapCanvas(mapImage);
        }

        public void OnFocus()
        {
            // Passes this instance so the manager can tell which canvas took focus.
            mapManager.MapCanvasInFocus(this);
        }

        public void OnFocusLost()
        {
            mapManager.MapCanvasLostFocus(this);
        }

        public float GetMapRange()
        {
            return mapRange;
        }

        public float GetMarkSizeDivider()
        {
            return rangeToMarkSizeDivider;
        }

        public bool IsRotateMap()
        {
            return rotateMap;
        }

        public bool IsCanScroll()
        {
            return canScroll;
        }

        public bool IsCanZoom()
        {
            return canZoom;
        }

        public MapCameraState GetCameraState()
        {
            return preferedCameraState;
        }

        public bool IsDrawArrows()
        {
            return drawArrowsWhenOffscreen;
        }
    }
}
