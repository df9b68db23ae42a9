/*
 * Shows an on-screen mark and a map icon for the current quest target. A followed transform is
 * tracked each Update, while a fixed point must be pushed in through UpdateSetTargetPoint. Each
 * screen update keeps the mark inside a rectangle inset from the screen edges. When the target
 * lies outside it, the mark is pinned where the line from screen center toward the target leaves
 * the rectangle. The update also sends the rounded distance to the player. The UI mark is cleared
 * once no screen update has happened for half a second of real time.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.TargetMark
{
    [Brarorix.Injectro.Core.Singleton, PostResolveDependency(typeof(IRuntimeGeneratorID))]
    public class TargetMarkManager:MonoBehaviour, ITargetMarkManager, IPostResolved
    {
        /// <summary>
        /// Inset, in screen pixels, of the rectangle the mark is kept inside; each edge line sits
        /// 45 pixels in from its screen edge.
        /// </summary>
        private const float Offset = 45;

        
        private static readonly Vector3 centerViewPort = new Vector3(0.5f, 0.5f, 0);

        /// <summary>
        /// Seconds of real time without a screen update before the UI mark is cleared.
        /// </summary>
        private static readonly float markTimeOut = 0.5f;
        
        [Inject]
        private ICommonGameUIController uiController;
        [Inject]
        private ICameraManager cameraManager;
        [Inject]
        private IPlayerManager playerManager;
        [Inject]
        private IMapManager mapManager;
        [Inject]
        private IRuntimeGeneratorID idGenerator;

        /// <summary>
        /// Map icon id, -1 until PostResolved takes one from the runtime id generator; every
        /// SetMapIcon call here passes this same id.
        /// </summary>
        private int mapMarkId = -1;
        
        private Transform target;
        private Vector3 shift;

        private float lastTargetUpdateTime;

        public void PostResolved()
        {
            mapMarkId = idGenerator.GetUniqueID();
        }

        public void SetTaget(Transform target)
        {
            // The default shift raises the screen mark one unit above the transform's position;
            // the map icon still uses the position itself.
            SetTaget(target, Vector3.up);
        }
        
        public void SetTaget(Transform target,Vector3 shift)
        {
            this.target = target;
            this.shift = shift;
        }
        

        public void ClearTarget()
        {
            // Stops Update's tracking and clears the UI mark; this method makes no map call.
            target = null;
            uiController.ClearMark();
        }

        public void UpdateSetTargetPoint(Vector3 point)
        {
            // Clears any followed transform before showing the fixed point. Callers must repeat
            // this call within markTimeOut, or Update clears the mark again.
            ClearTarget();
            ScreenTargetUpdate(point);
            mapManager.SetMapIcon(mapMarkId, MapIconType.QuestTarget, point, Quaternion.identity);
        }

        private void Update()
        {
            if (target != null)
            {
                // A followed transform is re-projected every frame, which also keeps the timeout
                // from firing.
                ScreenTargetUpdate(target.position + shift);
                mapManager.SetMapIcon(mapMarkId, MapIconType.QuestTarget, target.position, target.rotation);
            }

            // Real time is used, so the timeout still runs when Time.timeScale is 0. Once it
            // passes, ClearMark is called again on each frame.
            if (Time.realtimeSinceStartup - lastTargetUpdateTime > markTimeOut)
            {
                uiController.ClearMark();
            }
        }

        /// <summary>
        /// Sends the UI mark position and player distance for a world point, and stamps the time
        /// the timeout in Update measures from.
        /// </summary>
        private  void ScreenTargetUpdate(Vector3 targetPosition)
        {
            Vector3 playerPosition = playerManager.GetPlayerPosition();
            Vector3 screenMarkPosition = cameraManager.WorldToViewportPoint(targetPosition);
            
            bool isTargetBehind = screenMarkPosition.z < 0;
            screenMarkPosition.z = 0;
            
            if (isTargetBehind)
            {
                Vector3 normalized = (centerViewPort - screenMarkPosition).normalized;
                normalized = centerViewPort + normalized;
                screenMarkPosition = new Vector3(Mathf.Clamp01(normalized.x), Mathf.Clamp01(normalized.y));
            }
            
            Vector3 screenPosition = GetMarkerScreenPosition(targetPosition);
            // Sends the edge-pinned position with the distance to the player rounded to whole
            // units, so 12.6 becomes 13.
            uiController.SetMarkPosition(screenPosition, Mathf.RoundToInt(Vector3.Distance(targetPosition, playerPosition)));
            
            lastTargetUpdateTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Projects the target to screen pixels. If the line from screen center to that point
        /// crosses an inset edge, the crossing point is returned instead. A point inside the
        /// rectangle is returned as projected, with its depth in z.
        /// </summary>
        private Vector3 GetMarkerScreenPosition(Vector3 targetPos)
        {
            Vector3 worldCenterPos = targetPos - cameraManager.GetGameCameraPosition();
            Vector3 centerScreenPos = cameraManager.ViewportToScreenPoint(Vector3.one * 0.5f);
            Vector3 markerPos = targetPos;
            
            float angleFromCameraView = Vector3.Angle(cameraManager.GetGameCameraForward(), worldCenterPos.normalized);
            markerPos = cameraManager.WorldToScreenPoint(markerPos);
            
            var leftBottomPoint = (Vector2)cameraManager.ViewportToScreenPoint(new Vector2(0,0));
            var leftTopPoint = (Vector2)cameraManager.ViewportToScreenPoint(new Vector2(0,1));
            var rightBottomPoint = (Vector2)cameraManager.ViewportToScreenPoint(new Vector2(1,0));
            var rightTopPoint = (Vector2)cameraManager.ViewportToScreenPoint(new Vector2(1,1));
            
            Vector2 centerScreenPos2 = centerScreenPos;

            // An angle over 90 degrees puts the target behind the camera. Its x is reflected about
            // half the right-edge x and y is set to 0, so the checks below pin it to the bottom
            // line, or to a side line if x lies far off-screen. With rightTopPoint.x at 1920, x =
            // 300 becomes (300 - 960) * -1 + 960 = 1620.
            if (angleFromCameraView > 90)
            {
                float xCoord = (markerPos.x - (rightTopPoint.x / 2)) * (-1);
                xCoord += (rightTopPoint.x / 2);
                
                markerPos = new Vector3(xCoord, 0 ,markerPos.z);               
            }

            Vector2 targetPos2 = markerPos;
            
            // Edges are tried bottom, top, left, right, and the first one the center-to-marker
            // segment strictly crosses supplies the position. On a 1920x1080 screen, center
            // (960,540) to marker (960,-200) crosses the bottom line y = 45 at (960,45).
            if (IsCrossing(centerScreenPos2, targetPos2, leftBottomPoint + Vector2.up * Offset,
                rightBottomPoint + Vector2.up * Offset))
            {
                markerPos = CrossingPoint(centerScreenPos2, targetPos2, leftBottomPoint + Vector2.up * Offset, rightBottomPoint + Vector2.up * Offset);
            }
            else if (IsCrossing(centerScreenPos2, targetPos2, leftTopPoint + Vector2.down * Offset,
                rightTopPoint + Vector2.down * Offset))
            {
                markerPos = CrossingPoint(centerScreenPos2, targetPos2, leftTopPoint + Vector2.down * Offset,
                    rightTopPoint + Vector2.down * Offset);
            }
            else if (IsCrossing(centerScreenPos2, targetPos2, leftBottomPoint + Vector2.right * Offset,
                leftTopPoint + Vector2.right * Offset))
            {
                markerPos = CrossingPoint(centerScreenPos2, targetPos2, leftBottomPoint + Vector2.right * Offset,
                    leftTopPoint + Vector2.right * Offset);
            }
            else if (IsCrossing(centerScreenPos2, targetPos2, rightBottomPoint + Vector2.left * Offset,
                rightTopPoint + Vector2.left * Offset))
            {
                markerPos = CrossingPoint(centerScreenPos2, targetPos2, rightBottomPoint + Vector2.left * Offset,
                    rightTopPoint + Vector2.left * Offset);
            }
            else if (IsCrossing(centerScreenPos2, targetPos2, leftTopPoint + Vector2.down * Offset,
                rightTopPoint + Vector2.down * Offset))
            {
                markerPos = CrossingPoint(centerScreenPos2, targetPos2, leftTopPoint + Vector2.down * Offset,
                    rightTopPoint + Vector2.down * Offset);
            }
            return markerPos;
        }

        /// <summary>
        /// Intersects the infinite lines through p1-p2 and p3-p4 by Cramer's rule on ax + by + c =
        /// 0. Parallel lines would give d = 0, which the IsCrossing check before each call rules
        /// out. Lines (0,0)-(2,2) and (0,1)-(2,1) give d = -4, dx = -4 and dy = -4, so the point is
        /// (1,1).
        /// </summary>
        private Vector2 CrossingPoint(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            LineEquation(p1, p2, out var a1, out var b1, out var c1);
            LineEquation(p3, p4, out var a2, out var b2, out var c2);
            
            var point = Vector2.zero;
            var d = a1 * b2 - b1 * a2;
            float dx = -c1 * b2 + b1 * c2;
            float dy = -a1 * c2 + c1 * a2;
            point.x = dx / d;
            point.y = dy / d;
            return point;
        }
        
        /// <summary>
        /// Coefficients of the line ax + by + c = 0 through both points. For (0,0) and (2,2): a =
        /// 2, b = -2, c = 0, which is 2x - 2y = 0.
        /// </summary>
        private void LineEquation(Vector2 p1, Vector2 p2, out float a, out float b, out float c)
        {
            a = p2.y - p1.y;
            b = p1.x - p2.x;
            c = -p1.x * (p2.y - p1.y) + p1.y * (p2.x - p1.x);
        }

        /// <summary>
        /// Segments p1-p2 and p3-p4 cross when each segment's endpoints lie on opposite sides of
        /// the other segment; the signs of 2D cross products give the sides.
        /// </summary>
        private bool IsCrossing(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
        {
            float v1 = VectorMult(p4.x - p3.x, p4.y - p3.y, p1.x - p3.x, p1.y - p3.y);
            float v2 = VectorMult(p4.x - p3.x, p4.y - p3.y, p2.x - p3.x, p2.y - p3.y);
            float v3 = VectorMult(p2.x - p1.x, p2.y - p1.y, p3.x - p1.x, p3.y - p1.y);
            float v4 = VectorMult(p2.x - p1.x, p2.y - p1.y, p4.x - p1.x, p4.y - p1.y);

            // The test is strict: an endpoint lying on the other segment, or collinear segments,
            // give a zero product and count as no crossing.
            if (v1 * v2 < 0 && v3 * v4 < 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The z component of the 2D cross product a × b, which is positive when b lies
        /// counter-clockwise from a.
        /// </summary>
        private float VectorMult(float ax, float ay, float bx, float by)
        {
            return ax * by - bx * ay;
        }
    }
}
