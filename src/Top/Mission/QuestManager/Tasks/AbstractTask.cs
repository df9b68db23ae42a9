/*
 * Base class for quest tasks, driven by a quest action receiver: the owner calls
 * MakeGlobalReference first and then StartTask with a status callback. StartTask stores the
 * callback, runs the subclass hook SetUpTask, and then opens the start dialog if one is set. Game
 * events arrive through the virtual action methods, which do nothing unless a subclass overrides
 * them. A subclass ends the task with FinishTask, which reports Finished either directly or by
 * handing reporting to the dialog view as its callback, or with FailTask, which reports Failed.
 */
using System;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class AbstractTask : MonoBehaviour, IQuestAction
    {
        [SerializeField]
        private CompleteDialog startDialogText;

        [SerializeField]
        private CompleteDialog endDialogText;
        
        protected QuestReferencesContainer questReferencesContainer;
 
        /// <summary>
        /// Set only by StartTask; FinishTask and FailTask report through it, so they rely on
        /// StartTask having run first.
        /// </summary>
        private Action<TaskStatus> taskStatusChange;

        public void StartTask(Action<TaskStatus> reactionOnChangeTaskStatus)
        {
            taskStatusChange = reactionOnChangeTaskStatus;
            // SetUpTask runs before the start dialog opens, so a subclass that finishes inside
            // SetUpTask (as AddQuestWeaponTask does) reports Finished before this dialog is shown.
            SetUpTask();
            if (startDialogText != null)
            {
                questReferencesContainer.DialogView.OpenWithDialog(startDialogText);
            }
        }

        public void MakeGlobalReference(QuestReferencesContainer refs)
        {
            questReferencesContainer = refs;
        }
        
        #region action
        
        /// <summary>
        /// These event hooks have empty bodies; each subclass overrides only the events it cares
        /// about, and all other events are ignored.
        /// </summary>
        public virtual void PointReachDistanceQuestAction(float dist) { }
        public virtual void PlayerGetInVehicleQuestAction(int idCar, string carName) { }
        public virtual void PlayerGetOutVehicleQuestAction(Vector3 pos) { }
        public virtual void NpcKilledQuestAction(int ownerID, int otherID, Vector3 pos, FractionType fraction) { }
        public virtual void FriendlyNpcDiedQuestAction() { }
        public virtual void PickUpTaskItemQuestAction(string pickupName, int amount) { }
        public virtual void NPCChangeHPQuestAction(int ownerID, int otherID, Vector3 pos,  FractionType fraction, float currentHP, float maxHP) { }
        public virtual void PlayerCarChangeHPQuestAction(float currentHP, float maxHP) { }
        public virtual void PlayerEnemyCarDistanceQuestAction(float dist) { }
        public virtual void ActivateSmartNPCAction(int id) { }
        public virtual void NPCRemoveFromInactiveSector(int npcID) { }
        public virtual void VehicleWasDestroy(int vehicleID) { }
        public virtual void VehicleRemoveFromInactiveSector(int vehicleID) { }
        public virtual void WaitingTimeOver() { }
        public virtual void QuestFail() { }

        #endregion

        protected virtual void SetUpTask() { }

        protected void FinishTask()
        {
            void CompleteTask()
            {
                    taskStatusChange.Invoke(TaskStatus.Finished);
            }
            
            // With no end dialog the task reports Finished at once; otherwise CompleteTask is
            // passed to the dialog view as its callback.
            if (endDialogText == null)
            {
                CompleteTask();
                return;
            }
            questReferencesContainer.DialogView.OpenWithDialog(endDialogText, CompleteTask);
        }

        protected void FailTask()
        {
            taskStatusChange.Invoke(TaskStatus.Failed);
        }
    }
}
