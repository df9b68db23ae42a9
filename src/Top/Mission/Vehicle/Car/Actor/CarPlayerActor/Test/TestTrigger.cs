/*
 * Marks a point the car must reach: any trigger entry sets TriggerChecked true, and nothing here
 * resets it. The editor draws a 5-unit cube, red before it is hit and green after.
 */
namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor.Test {
    using UnityEngine;

    public class TestTrigger : MonoBehaviour {
        public bool TriggerChecked;
        
        private void OnTriggerEnter(Collider other) {
            TriggerChecked = true;
        }

        private void OnDrawGizmos() {
            Gizmos.color = TriggerChecked ? Color.green : Color.red;
            Gizmos.DrawCube(transform.position, Vector3.one * 5);
        }
    }
}
