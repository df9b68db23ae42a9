/*
 * Wraps a trigger box that sets IsBlocked once any non-trigger collider stays inside it. The flag
 * remains set until ResetState, so callers must clear it before each poll.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public class CarSensor : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider trigger;

        private Vector3 startSize = Vector3.zero;

        private Vector3 startCenter = Vector3.zero;

        public bool IsBlocked { get; private set; }

        public void ResetState()
        {
            IsBlocked = false;
        }

        public void ResetExpand()
        {
            trigger.size = startSize;
            trigger.center = startCenter;
        }

        public void SetStartCenterAndSize(Vector3 center, Vector3 size)
        {
            startSize = size;
            trigger.size = size;
            startCenter = center;
            trigger.center = center;
        }

        /// <summary>
        /// Lengthens the box along local Z and shifts its centre by half the amount, so the low-Z
        /// face stays put; start size z 4 at centre z 2 spans 0..4, and expand 2 gives size 6 at
        /// centre 3, spanning 0..6.
        /// </summary>
        public void SetZExpand(float expand)
        {
            trigger.size = startSize + new Vector3(0, 0, expand);
            trigger.center = startCenter + new Vector3(0, 0, expand / 2);
        }

        public void SetActiveSensor(bool v)
        {
            gameObject.SetActive(v);
        }

        private void OnTriggerStay(Collider col)
        {
            if (col.isTrigger)
            {
                return;
            }

            IsBlocked = true;
        }
    }
}
