/*
 * Trigger volume that, on each physics step while another solid collider stays inside it, reports
 * that collider to the presenter as blocking its sensor type.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.NPC;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    public class PlayerCollisionSensor : MonoBehaviour
    {
        [SerializeField] private ComplexPlayerPresenter playerPresenter;
        [SerializeField] private CollisionSensorType sensorType;

        private void OnTriggerStay(Collider col)
        {
            // Triggers and colliders within the player's own hierarchy are ignored.
            if (col.isTrigger || col.transform.IsChildOf(playerPresenter.GetTransform())) return;
            playerPresenter.CollisionSensorBlocked(sensorType, col);
        }
    }
}
