/*
 * Runs a dialog as a sequence of replicas while the game is paused. ShowDialog stores the dialog
 * and finish callback and saves the current camera mode and follow target. It then switches to the
 * dialog camera on a dummy transform, pauses time, closes the common game view and shows replica
 * 0. Each replica moves the dummy to the speaker or the player and decides whether the actor
 * images show. Continuing past the last replica, or Exit, reverses those steps and then invokes
 * the callback.
 */
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.QuestManager;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Localization;

namespace Brarorix.Top.Mission.Dialog
{
	[Singleton]
	public class DialogUIController : BaseUIController, IDialogUIController, ITimeScaleChanger
	{
		[Inject] private IDialogView dialogView;
		[Inject] private ITimeScaleManager timeScaleManager;
		[Inject] private ICommonGameView commonGameView;
		[Inject] private ILocalizationManager localizationManager;
		[Inject] private ICameraManager cameraManager;
		[Inject] private IPlayerManager playerManager;
		[Inject] private IQuestManager questManager;

		[SerializeField] private Transform dummyCameraFollowTarget;

		// Current discution
		private CompleteDialog currentDialog;
		/// <summary>
		/// Index into currentDialog.Replics; ShowDialog resets it to 0, so a dialog needs at least
		/// one replica.
		/// </summary>
		private int currentReplicaIndex;
		private System.Action currentCallback;

		// Last camera
		private ICameraBehaviour lastCameraBehaviour;
		private Transform lastCameraTarget;

		public void ShowDialog(CompleteDialog dialog, System.Action actionAfterFinish)
		{
			currentDialog = dialog;
			currentReplicaIndex = 0;
			currentCallback = actionAfterFinish;

			// Cache previous camera settings
			lastCameraBehaviour = cameraManager.GetCurrentMode();
			lastCameraTarget = cameraManager.GetFollowTarget();
			// Set dialog camera
			cameraManager.SetMode(CameraBehaviourNames.DialogCameraName, false);
			cameraManager.SetFollowTarget(dummyCameraFollowTarget, false);

			// The controller itself is the pause owner, and OnExitClick resumes with the same
			// object.
			timeScaleManager.Pause(this);
			commonGameView.Close();

			ShowReplicaWithIndex(currentReplicaIndex);
		}

		public void OnContinueClick()
		{
			currentReplicaIndex++;

			// Example with 3 replicas: clicks move the index to 1, then 2, and the third click
			// reaches 3, which exits.
			if(currentReplicaIndex > currentDialog.Replics.Count - 1)
			{
				OnExitClick();
				return;
			}

			ShowReplicaWithIndex(currentReplicaIndex);
		}

		public void OnExitClick()
		{
			// Restoring the camera uses the values saved by ShowDialog, so this path expects a
			// dialog to be running.
			dialogView.Close();
			commonGameView.Open();
			timeScaleManager.Resume(this);

			// Set last cameras settings
			cameraManager.SetMode(lastCameraBehaviour.GetName(), false);
			cameraManager.SetFollowTarget(lastCameraTarget, false);

			// The callback runs after camera and time are restored, so it can start another
			// dialog; ShowDialog then overwrites the saved state.
			currentCallback?.Invoke();

			// Not deinit if quest has next sequence - just wait for open dialog again
			if (IsOpened)
				return;

			DeInit();
		}

		private void DeInit()
		{
			currentDialog = null;
			currentReplicaIndex = 0;
			currentCallback = null;

			lastCameraBehaviour = null;
			lastCameraTarget = null;
		}

		private void ShowReplicaWithIndex(int index)
		{
			DialogReplica currentReplica = currentDialog.Replics[index];

			string speakerNameTranslated = localizationManager.Translate(currentReplica.SpeakerNameKey);
			string replicaTranslated = localizationManager.Translate(currentReplica.ReplicaKey);

			dialogView.ShowReplica(speakerNameTranslated, replicaTranslated);

			// Default
			Vector3 dummyCameraTarget = Vector3.zero;
			Vector3 dummyCameraDirection = Vector3.zero;
			bool showPhonePic = false;

			// Player and OnlyPhone always frame the player from its forward direction. QuestActor
			// and StaticPoint frame the speaker only within PhoneActivationDistance of the player,
			// and QuestActor also needs IsQuestActorAllRight; otherwise they fall back to the
			// player. Example: a speaker 8 units away with distance 10 is framed.
			switch (currentReplica.SpeakerType)
			{
				case SpeakerType.Player:
					dummyCameraTarget = playerManager.GetPlayerPosition();
					dummyCameraDirection = playerManager.GetCurrentPlayerPresenter().GetTransform().forward;
					showPhonePic = true;
					break;
				case SpeakerType.QuestActor:
					int questActorIndex = currentReplica.QuestActorIndex;
					Vector3 actorPosition = questManager.GetQuestActorPosition(questActorIndex);

					bool allConditionOk = Vector3.Distance(actorPosition, playerManager.GetPlayerPosition()) <= currentReplica.PhoneActivationDistance
										&& questManager.IsQuestActorAllRight(questActorIndex);
					showPhonePic = allConditionOk;

					if (showPhonePic)
					{
						dummyCameraTarget = actorPosition;
						// Rotating Vector3.forward by the actor's rotation gives the direction it
						// faces.
						dummyCameraDirection = questManager.GetQuestActorRotation(questActorIndex) * Vector3.forward;
					}
					else
					{
						dummyCameraTarget = playerManager.GetPlayerPosition();
						dummyCameraDirection = playerManager.GetCurrentPlayerPresenter().GetTransform().forward;
					}
					break;
				case SpeakerType.StaticPoint:
					showPhonePic = Vector3.Distance(currentReplica.SpeakerPosition, playerManager.GetPlayerPosition()) <= currentReplica.PhoneActivationDistance;
					
					if (showPhonePic)
					{
						dummyCameraTarget = currentReplica.SpeakerPosition;
						dummyCameraDirection = currentReplica.SpeakerDirection;
					}
					else
					{
						dummyCameraTarget = playerManager.GetPlayerPosition();
						dummyCameraDirection = playerManager.GetCurrentPlayerPresenter().GetTransform().forward;
					}
					break;
				case SpeakerType.OnlyPhone:
					dummyCameraTarget = playerManager.GetPlayerPosition();
					dummyCameraDirection = playerManager.GetCurrentPlayerPresenter().GetTransform().forward;
					showPhonePic = false;
					break;
			}

			// Dummy target and direction
			dummyCameraFollowTarget.position = dummyCameraTarget;
			dummyCameraFollowTarget.transform.forward = dummyCameraDirection;

			// Pic
			dialogView.TogglePhoneIcon(!showPhonePic);
		}
	}
}
