/*
 * Scene helper for map tests. Once resolved, which the attribute orders after IMapManager, it
 * focuses the map canvas, places the player icon with id 0 at CenterTarget and centres the map on
 * it. Each FixedUpdate then refreshes the player icon and one red dot per entry in Targets, so
 * removing an entry stops updates for that icon.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.Map.Test
{
    [PostResolveDependency(typeof(IMapManager))]
    public class MapManagerTestStuff : MonoBehaviour, IPostResolved
    {
        public Transform CenterTarget;
        public List<Transform> Targets;
        public Global.LoadScene.SceneContainer SceneContainer;
        public MapCanvas MapCanvas;

        [Inject] private IMapManager mapManager;

        public void PostResolved()
        {
            mapManager.MapCanvasInFocus(MapCanvas);
            mapManager.SetMapIcon(0, MapIconType.PlayerIcon, CenterTarget.position, CenterTarget.rotation);
            mapManager.SetCenterTarget(0);
        }

        private void FixedUpdate()
        {
            mapManager.SetMapIcon(0, MapIconType.PlayerIcon, CenterTarget.position, CenterTarget.rotation);
            for (int i = 0; i < Targets.Count; i++)
            {
                Transform target = Targets[i];
                // Id i + 1 keeps id 0 for the player icon.
                mapManager.SetMapIcon(i + 1, MapIconType.RedDot, target.position, target.rotation);
            }
        }
    }
}
