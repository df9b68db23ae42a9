/*
 * Reports whether a non-trigger collider touches this trigger; the exit of any one such collider
 * clears the flag even if others still touch.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public class HelicopterSensor : MonoBehaviour
    {
        public bool IsOnSurface { get; private set; }

        private void OnTriggerStay(Collider other)
        {
            if(!other.isTrigger)
                IsOnSurface = true;
        }

        private void OnTriggerExit(Collider other)
        {
            if (!other.isTrigger)
                IsOnSurface = false;
        }
    }
}
