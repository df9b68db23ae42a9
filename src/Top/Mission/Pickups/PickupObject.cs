/*
 * Pooled pickup visual; the manager calls UpdateProcess only while the pickup is in range, turning
 * the pivot around its local up axis at rotateSpeed degrees per second.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups
{
    public class PickupObject : MonoBehaviour
    {
        [SerializeField] Transform rotatePivot;
        [SerializeField] float rotateSpeed = 20f;

        public void UpdateProcess(float delta)
        {
            rotatePivot.Rotate(Vector3.up * delta * rotateSpeed);
        }
    }
}
