/*
 * Pedestrian manager contract that inherits eleven interfaces, among them post-resolve,
 * battlefield reaction and the same receiver set INPCManager uses. GetPresenters and
 * GetTargetTransform have the same signatures as INPCManager's. RemovePedestrianControl and
 * AddPedestrianControl move control out and back in, passing an NPCStatus and a model across. That
 * is the same pair INPCManager.TakeControllAboveNPC takes.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.NPC.NPCShoot;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using System.Collections.Generic;
using UnityEngine;


namespace Brarorix.Top.Mission.Pedestrian
{
    public interface IPedestrianManager : IPostResolved, IBean, ICheckID, ICollisionEnterManager, IDialableManager,
                                          IHitReceiverManager, IExplodableManager, IMeleeHitReceiverManager, IAerostatAttacherManager,
                                          IPolicemanHolder, IBattlefieldReact
    {
        /// <summary>
        /// Read-only layer masks exposed as properties rather than methods.
        /// </summary>
        LayerMask GroundLayerMask { get; }
        LayerMask ObstacleLayerMask { get; }
        int SpawnGuardNPCOnPoint(string npcName, Vector3 position, Quaternion rotation);
        /// <summary>
        /// Returns the status and writes the model through an out parameter: the two values
        /// AddPedestrianControl takes back.
        /// </summary>
        NPCStatus RemovePedestrianControl(int id, out GameObject npcModel);
        void AddPedestrianControl(NPCStatus status, GameObject npcModel);
        void GetPresenters(ref Dictionary<int, INPCPresenter> presenters);

        /// <summary>
        /// Fills the caller's target list by ref.
        /// </summary>
        void FillNPCTargetsList(ref List<NPCTarget> targetsList);
        Transform GetTargetTransform(int id);
    }
}
