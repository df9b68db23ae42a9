/*
 * Presenter for an NPC riding in a vehicle. Its model's colliders are off while it is set up and
 * are turned back on before the base teardown runs. A trigger starts the in-car death animation.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public class TransportNPCPresenter : BaseNPCPresenter
	{
		private const string dieAnimationEventName = "deadInCar";

		/// <summary>
		/// -1 marks the hash as not yet computed; the first Setup fills it in and later calls reuse
		/// it.
		/// </summary>
		private int dieAnimationEventHash = -1;

		public override void Setup(InjectroContext context, GameObject npcModel, Avatar modelAvatar, int npcId)
		{
			base.Setup(context, npcModel, modelAvatar, npcId);

			if (dieAnimationEventHash == -1)
			{
				dieAnimationEventHash = Animator.StringToHash(dieAnimationEventName);
			}
			
			for (int i = 0; i < ModelHelper.Colliders.Length; i++)
			{
				ModelHelper.Colliders[i].enabled = false;
			}
		}

		public override void DeInit()
		{
			for (int i = 0; i < ModelHelper.Colliders.Length; i++)
			{
				ModelHelper.Colliders[i].enabled = true;
			}
			
			base.DeInit();
		}

		public void ApplyDieTriggerOnAnimator()
		{
			GetAnimator().SetTrigger(dieAnimationEventHash);
		}
	}
}
