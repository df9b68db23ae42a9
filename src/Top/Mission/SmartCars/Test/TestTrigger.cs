/*
 * Sets TriggerChecked once any collider enters, and nothing here clears it. In the editor it draws
 * its BoxCollider as a cube, red until triggered and green after.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Test
{
    public class TestTrigger: MonoBehaviour
    {
        public bool TriggerChecked;
        private void OnTriggerEnter(Collider other)
        {
            TriggerChecked = true;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = TriggerChecked ? Color.green : Color.red;
            var col = GetComponent<BoxCollider>();
            Gizmos.matrix = transform.localToWorldMatrix;
            Gizmos.DrawCube(col.center, col.size);
        }
    }
}
