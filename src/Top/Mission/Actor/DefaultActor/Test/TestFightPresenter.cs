/*
 * NPC presenter for the fight scene whose methods do no work: Setup, DeInit and GetPlayerColliders
 * change nothing. GetTransform returns the object's own transform, while the animator, main
 * collider, model helper and muzzle getters all return null.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class TestFightPresenter : BaseNPCPresenter
    {
        public void Setup(int id, InjectroContext context, GameObject playerModelInstance, Avatar animatorAvatar)
        {
        }

        public override void DeInit()
        {
        }

        public Animator GetAnimator()
        {
            return null;
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public Collider GetMainCollider()
        {
            return null;
        }

        public PlayerModelHelper GetModelHelper()
        {
            return null;
        }

        public void GetPlayerColliders(ref List<Collider> listToFill)
        {
        }

        public Transform GetMuzzleTransform()
        {
            return null;
        }
    }
}
