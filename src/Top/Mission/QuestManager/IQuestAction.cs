/*
 * Declares the callbacks a quest action receives: reaching points, entering or leaving vehicles,
 * NPC kills and health changes, pickups, destroyed vehicles, timers and removal from inactive
 * sectors. Each method reports one kind of event with the ids, positions or values that event
 * concerns.
 */
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager
{
    public interface IQuestAction
    {
        void PointReachDistanceQuestAction(float dist);
        void PlayerGetInVehicleQuestAction(int idCar, string carName);
        void PlayerGetOutVehicleQuestAction(Vector3 pos);
        void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction);
        void FriendlyNpcDiedQuestAction();
        void PickUpTaskItemQuestAction(string pickupName, int amount);
        /// <summary>
        /// Health comes as a current value and a maximum, so a receiver can work out a share: for
        /// example, 25 of 100 is one quarter.
        /// </summary>
        void NPCChangeHPQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction, float currentHP, float maxHP);
        void PlayerCarChangeHPQuestAction(float currentHP, float maxHP);
        void PlayerEnemyCarDistanceQuestAction(float dist);
        void WaitingTimeOver();
        void ActivateSmartNPCAction(int id);
        void NPCRemoveFromInactiveSector(int npcID);
        void VehicleWasDestroy(int vehicleID);
        void VehicleRemoveFromInactiveSector(int vehicleID);
    }
}
