using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.AerostatAttacher;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System.Linq;

namespace Brarorix.Top.Mission.NPC.Test
{
    [Singleton]
    public class MockNPCManager :
        MonoBehaviour,
        INPCManager,
        ICollisionEnterManager,
        IDialableManager,
        IBean,
        ICheckID,
        IHitReceiverManager,
        IExplodableManager,
        IMeleeHitReceiverManager,
        IAerostatAttacherManager,
        IAerostatMover,
        IPolicemanHolder,
        IPostResolved
    {
        [SerializeField]
        private PhysicMaterial highFrictionMaterial;
        [SerializeField]
        private PhysicMaterial zeroFrictionMaterial;
        [SerializeField]
        private LayerMask groundLayerMask;

        [SerializeField]
        private NavMeshAgent navMeshAgent;

        /// <summary>
        /// While false, ProcessPathRequests returns at once and requests keep piling up in the
        /// queue.
        /// </summary>
        public bool NavMeshPathAvailable;

        /// <summary>
        /// While true, every blocked-sensor report is dropped.
        /// </summary>
        public bool StopRecieveSensors;

        /// <summary>
        /// Holds one pending target per controller; a repeated request overwrites the target
        /// instead of adding a second entry.
        /// </summary>
        private readonly Dictionary<NPCController, Vector3> pathRequests = new Dictionary<NPCController, Vector3>();

        private SmartNPCTestStuff testStuff;
        /// <summary>
        /// The controller whose path the agent is calculating now, or null when the agent is idle.
        /// </summary>
        private NPCController currentPathRequestController = null;

        /// <summary>
        /// The agent is cut off from moving its transform and disabled, so it serves only as a path
        /// calculator that ProcessPathRequests switches on for each request.
        /// </summary>
        public void PostResolved()
        {
            navMeshAgent.updatePosition = false;
            navMeshAgent.updateRotation = false;
            navMeshAgent.enabled = false;
        }

        public void RemoveAllNotQuestActorNPC()
        {
            
        }

        public PhysicMaterial GetHighFrictionMaterial()
        {
            return highFrictionMaterial;
        }

        public PhysicMaterial GetZeroFrictionMaterial()
        {
            return zeroFrictionMaterial;
        }

        public LayerMask GetGroundLayerMask()
        {
            return groundLayerMask;
        }

        public void PresenterSensorBlocked(SmartNPCPresenter presenter, CollisionSensorType sensorType)
        {
            if (StopRecieveSensors)
                return;
            
            // The scene lookup runs on the first report and its result is cached for later ones.
            if (testStuff == null)
            {
                testStuff = FindObjectOfType<SmartNPCTestStuff>();
            }

            // Presenters and Controllers are parallel arrays: a report from Presenters[2] goes to
            // Controllers[2], and a presenter not in the list is ignored.
            for (int i = 0; i < testStuff.Presenters.Length; i++)
            {
                if (testStuff.Presenters[i] == presenter)
                {
                    testStuff.Controllers[i].SensorBlocked(sensorType);
                    return;
                }
            }
        }

        public void AsyncGetPathToTarget(NPCController controller, Vector3 targetPoint)
        {
            // When the controller being served asks again, clearing the current request makes the
            // next frame start over from the queue, so the stale calculation is never delivered.
            if (pathRequests.ContainsKey(controller))
            {
                if (controller == currentPathRequestController)
                    currentPathRequestController = null;
                
                pathRequests[controller] = targetPoint;
            }
            else
            {
                pathRequests.Add(controller, targetPoint);
            }
        }

        public void RagdollControllerFailedWakeupAttempt(NPCRagdollController ragdollController)
        {
            //do nothing
        }

        private void Update()
        {
            ProcessPathRequests();
        }

        /// <summary>
        /// Advances one step per frame: it either starts the first queued request or, once the
        /// agent finishes calculating, delivers the path and frees the agent.
        /// </summary>
        private void ProcessPathRequests()
        {
            if(!NavMeshPathAvailable)
                return;
            
            if (currentPathRequestController == null)
            {
                if (pathRequests.Count == 0)
                    return;
                
                // Takes whichever entry the dictionary enumerates first.
                var request = pathRequests.First();

                NavMeshHit navMeshHit;
                // Looks within 10 units of the NPC for the nearest navmesh point; the
                // still-disabled agent is moved there before being enabled, so the path starts
                // from the NPC's place on the navmesh.
                if (NavMesh.SamplePosition(request.Key.GetNPCPosition(), out navMeshHit, 10, NavMesh.AllAreas))
                {
                    currentPathRequestController = request.Key;

                    navMeshAgent.transform.position = navMeshHit.position;
                    navMeshAgent.enabled = true;
                    navMeshAgent.SetDestination(request.Value);
                }
                else
                {
                    // The request is discarded and its controller never receives PathCalculated.
                    pathRequests.Remove(request.Key);
                    Debug.Log("NPC placed out of navmesh!");
                }
            }
            else
            {
                // pathPending turns false once the calculation is done, and the corners of the
                // agent's path go to the waiting controller.
                if (navMeshAgent.pathPending == false)
                {
                    currentPathRequestController.PathCalculated(navMeshAgent.path.corners);
                    pathRequests.Remove(currentPathRequestController);
                    // Disabling the agent and clearing the current controller lets the next frame
                    // take up another request.
                    navMeshAgent.enabled = false;
                    
                    currentPathRequestController = null;
                }
            }
        }

        /// <summary>
        /// Empties the caller's dictionary so it reports no presenters, whereas
        /// GetPresentersForFight leaves the caller's dictionary untouched.
        /// </summary>
        public void GetPresenters(ref Dictionary<int, INPCPresenter> presenters)
        {
            presenters.Clear();
        }

        public void GetPresentersForFight(ref Dictionary<int, INPCPresenter> presenters)
        {
        }

        /// <summary>
        /// No hit target ever counts as living.
        /// </summary>
        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return false;
        }

        // The mock owns no NPCs: the tests drive the scene's controllers themselves, so the
        // members below answer as for an empty manager.

        public int SpawnSmartNPC(string npcName, Vector3 position, Quaternion rotation)
        {
            // Nothing is spawned, and -1 is returned.
            return -1;
        }

        public void TakeControllAboveNPC(GameObject npcModel, NPCStatus status)
        {
            //do nothing
        }

        public void DropNPCToRagdoll(int id)
        {
            //do nothing
        }

        /// <summary>
        /// Returning true means the manager never holds back an NPCRagdollController from standing
        /// up.
        /// </summary>
        public bool IsRagdollControllerCanStandUp(NPCRagdollController ragdollController)
        {
            return true;
        }

        public void RagdollControllerStandUp(NPCRagdollController ragdollController)
        {
            //do nothing
        }

        public void SetNPCBehaviour(int idNPC, NPCBehaviourType behaviourType)
        {
            //do nothing
        }

        public void SetNPCRemovableInactiveSector(int idNPC, bool removableInactiveSector)
        {
            //do nothing
        }

        public Transform GetBestTargetForNPC(int idNPC)
        {
            return null;
        }

        public Transform GetBestTargetForNPC(int idNPC, out Vector3 shootOffset)
        {
            // The out offset has to be assigned, so it is zeroed alongside the null target.
            shootOffset = Vector3.zero;
            return null;
        }

        public Transform GetTargetTransform(int id)
        {
            return null;
        }

        public bool IsNPCAllRight(int id)
        {
            return false;
        }

        /// <summary>
        /// No ID is ever claimed by this manager.
        /// </summary>
        public bool IsContainsID(int id)
        {
            return false;
        }

        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            //do nothing
        }

        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            //do nothing
        }

        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force, ForceMode applyForceMode)
        {
            //do nothing
        }

        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType)
        {
            //do nothing
        }

        public void AttachAerostat(int targetID, Vector3 worldAttachPoint)
        {
            //do nothing
        }

        public void MoveAerostatToPoint(int attachedObjectId, Vector3 point)
        {
            //do nothing
        }

        public void GetAttachPoint(int attachedObjectId, out Transform attachedTransform, out Vector3 localPoint)
        {
            // Both outputs are set to empty values, with no transform and a zero offset.
            attachedTransform = null;
            localPoint = Vector3.zero;
        }

        public void BlowBallon(int attachedObjectId)
        {
            //do nothing
        }

        public void StopFollow(int attachedObjectId)
        {
            //do nothing
        }

        public float GetBallonHeight()
        {
            // Reports the shared NPC balloon height constant.
            return AerostatHeights.NPCHeight;
        }

        public void GetAlivePolicemansPositions(ref List<IDPosition> positions)
        {
            //do nothing
        }

        public bool MakePolicemanActive(int ID)
        {
            return false;
        }

        public bool IsIDPoliceman(int ID)
        {
            return false;
        }
    }
}
