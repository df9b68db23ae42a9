/*
 * NPC presenter contract. Setup takes an InjectroContext, a model, an Avatar and an id, and DeInit
 * pairs with it. Getters expose the animator, the main collider, the transform, the model, its
 * helper and the weapon muzzle. The file also declares a temperament enum with four values.
 */
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Common;

namespace Brarorix.Top.Mission.NPC
{
    public interface INPCPresenter
    {
        /// <summary>
        /// Receives the InjectroContext directly rather than taking it from the members.
        /// </summary>
        void Setup(InjectroContext context, GameObject npcModel, Avatar modelAvatar, int npcId);
        void DeInit();

        void PlaceWeaponInHand(NPCWeaponConfig weaponConfig);

        Animator GetAnimator();
        Collider GetMainCollider();
        Transform GetTransform();
        GameObject GetModel();
        ModelHelper GetModelHelper();
        Transform GetWeaponMuzzle();
    }

    public enum NPCTemperamentType
    {
        Agressive, 
        Defensive,
        Afraid,
        Cautios
    }
}
