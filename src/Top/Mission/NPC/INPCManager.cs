/*
 * Declares enums for collision sensor side and target state, and the NPC manager contract. The
 * manager inherits ten interfaces, covering collision entry, dialing, bean, ID checks, hits,
 * explosions, melee hits, aerostat attaching and moving, and policeman holding, so one object
 * answers all of them for NPCs. Its own members spawn and remove NPCs, take over a model with a
 * status, drop an NPC to ragdoll by ID, hand out shared physics materials and the ground mask,
 * route sensor and path requests, and pick targets.
 */
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Police;

namespace Brarorix.Top.Mission.NPC
{
    public enum CollisionSensorType
    {
        Front,
        Right,
        Left
    }


    public enum NPCTargetState
    {
        Passive,
        Active
    }


    public interface INPCManager : ICollisionEnterManager, IDialableManager, IBean, ICheckID, IHitReceiverManager, IExplodableManager,
                                    IMeleeHitReceiverManager, IAerostatAttacherManager, IAerostatMover, IPolicemanHolder
    {
        int SpawnSmartNPC(string npcName, Vector3 position, Quaternion rotation);
        void RemoveAllNotQuestActorNPC();

        /// <summary>
        /// Takes a model and an NPCStatus, the same pair that
        /// IPedestrianManager.RemovePedestrianControl hands out.
        /// </summary>
        void TakeControllAboveNPC(GameObject npcModel, NPCStatus status);
        void DropNPCToRagdoll(int id);

        PhysicMaterial GetHighFrictionMaterial();
        PhysicMaterial GetZeroFrictionMaterial();
        LayerMask GetGroundLayerMask();

        void PresenterSensorBlocked(SmartNPCPresenter presenter, CollisionSensorType sensorType);
        /// <summary>
        /// Returns void, so no path comes back from this call itself.
        /// </summary>
        void AsyncGetPathToTarget(NPCController controller, Vector3 targetPoint);

        /// <summary>
        /// Same three-step wake-up set as IRagdollPlayerActor, but here the NPCRagdollController is
        /// passed as an argument.
        /// </summary>
        bool IsRagdollControllerCanStandUp(NPCRagdollController ragdollController);
        void RagdollControllerStandUp(NPCRagdollController ragdollController);
        void RagdollControllerFailedWakeupAttempt(NPCRagdollController ragdollController);

        /// <summary>
        /// Both fill a caller-supplied dictionary keyed by int and passed by ref.
        /// </summary>
        void GetPresenters(ref Dictionary<int, INPCPresenter> presenters);
        void GetPresentersForFight(ref Dictionary<int, INPCPresenter> presenters);

        void SetNPCBehaviour(int idNPC, NPCBehaviourType behaviourType);

        void SetNPCRemovableInactiveSector(int idNPC, bool removableInactiveSector);

        Transform GetBestTargetForNPC(int idNPC);
        /// <summary>
        /// Overload that also writes a shoot offset through an out parameter.
        /// </summary>
        Transform GetBestTargetForNPC(int idNPC, out Vector3 shootOffset);
        Transform GetTargetTransform(int id);
        bool IsNPCAllRight(int id);
    }
}
