using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// Collision probe of the camera. It holds the posture a behaviour wants to test and sweeps the
    /// camera's near plane, as a thin box, from the followed point to that posture; the first solid
    /// collider on the way blocks the posture.
    /// </summary>
    [Singleton]
    public class CameraDummy : MonoBehaviour, ICameraDummy
    {
        /// <summary>
        /// Half the thickness of the swept near plane along the view.
        /// </summary>
        private const float NearPlaneHalfDepth = 0.01f;

        private const int MaxHits = 16;

        [SerializeField] private LayerMask obstacleLayerMask = Physics.DefaultRaycastLayers;

        private readonly RaycastHit[] hits = new RaycastHit[MaxHits];

        private CameraPosture posture = new CameraPosture(Vector3.zero, Quaternion.identity);
        private float halfWidth;
        private float halfHeight;
        private float nearPlaneOffset;
        private Vector3 lastCollisionNormal;

        /// <summary>
        /// Sweeps the near plane from targetPosition to the held posture. A trigger, a collider the
        /// sweep starts inside (the followed object itself) or one under followTransform does not
        /// block. When blocked, maxOffset is how far the camera must move forward along its view to
        /// bring the near plane back to the hit, and the hit's normal is kept for
        /// GetLastCollisionNormal; when clear, maxOffset is 0.
        /// </summary>
        public bool PostureIsClear(Transform followTransform, Vector3 targetPosition, out float maxOffset)
        {
            maxOffset = 0f;
            var nearPlaneCenter = posture.position + posture.rotation * Vector3.forward * nearPlaneOffset;
            var toNearPlane = nearPlaneCenter - targetPosition;
            var distance = toNearPlane.magnitude;
            if (distance < Mathf.Epsilon)
            {
                return true;
            }

            var halfExtents = new Vector3(halfWidth, halfHeight, NearPlaneHalfDepth);
            var count = Physics.BoxCastNonAlloc(targetPosition, halfExtents, toNearPlane / distance, hits, posture.rotation,
                distance, obstacleLayerMask, QueryTriggerInteraction.Ignore);

            var nearestHit = distance;
            var blocked = false;
            for (var i = 0; i < count; i++)
            {
                var hit = hits[i];
                if (hit.distance <= 0f)
                {
                    continue;
                }

                if (followTransform != null && hit.collider.transform.IsChildOf(followTransform))
                {
                    continue;
                }

                if (!blocked || hit.distance < nearestHit)
                {
                    nearestHit = hit.distance;
                    lastCollisionNormal = hit.normal;
                    blocked = true;
                }
            }

            if (!blocked)
            {
                return true;
            }

            maxOffset = distance - nearestHit;
            return false;
        }

        public bool PostureIsClear(Vector3 targetPosition, out float maxOffset)
        {
            return PostureIsClear(null, targetPosition, out maxOffset);
        }

        /// <summary>
        /// Keeps the given posture itself, so later changes to it are what the next check tests.
        /// </summary>
        public void SetPosture(CameraPosture posture)
        {
            this.posture = posture;
        }

        public CameraPosture GetPosture()
        {
            return posture;
        }

        public void ChangeSize(float halfWidth, float halfHeight)
        {
            this.halfWidth = halfWidth;
            this.halfHeight = halfHeight;
        }

        /// <summary>
        /// Half the diagonal of the near plane: how far its corners reach from its centre.
        /// </summary>
        public float GetSize()
        {
            return Mathf.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
        }

        /// <summary>
        /// Distance of the near plane in front of the posture's position.
        /// </summary>
        public void ChangeNearPlaneOffset(float offset)
        {
            nearPlaneOffset = offset;
        }

        public Vector3 GetLastCollisionNormal()
        {
            return lastCollisionNormal;
        }
    }
}
