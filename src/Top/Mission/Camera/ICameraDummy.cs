/*
 * Holds a camera posture and a size, and tests whether positions are clear.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public interface ICameraDummy : IBean
    {
        /// <summary>
        /// Both overloads return bool and must assign maxOffset on a normal return, because it is
        /// an out parameter.
        /// </summary>
        bool PostureIsClear(Transform followTransform, Vector3 targetPosition, out float maxOffset);
        bool PostureIsClear(Vector3 targetPosition, out float maxOffset);
        void SetPosture(CameraPosture posture);
        CameraPosture GetPosture();
        void ChangeSize(float halfWidth, float halfHeight);
        float GetSize();
        void ChangeNearPlaneOffset(float offset);
        Vector3 GetLastCollisionNormal();
    }
}
