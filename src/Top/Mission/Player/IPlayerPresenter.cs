/*
 * Player presenter contract that gets an id and collision entry from its base interfaces. Setup
 * takes an id, an InjectroContext, a model instance and an Avatar, and DeInit pairs with it. The
 * other members expose the animator, transform, camera target, NavMeshAgent, Rigidbody, colliders
 * and muzzle points, and apply changes to the weapon model, clothes, weapon visibility and hat.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Player
{
    public interface IPlayerPresenter : IWithID, ICollisionEnter
    {
        void Setup(int id, InjectroContext context, GameObject playerModelInstance, Avatar animatorAvatar);
        void DeInit();
        PlayerModelType UsedModelType();
        
        void SetAnimatorController(RuntimeAnimatorController newController);
        Animator GetAnimator();
        Transform GetTransform();
        Transform GetCameraTarget();
        NavMeshAgent GetNavMeshAgent();
        Rigidbody GetRigidbody();

        Collider GetMainCollider();
        PlayerModelHelper GetModelHelper();
        /// <summary>
        /// Fills the caller's collider list by ref.
        /// </summary>
        void GetPlayerColliders(ref List<Collider> listToFill);
        /// <summary>
        /// Takes an IIKReactable. IPlayerActor extends IIKReactable, so an actor can be passed
        /// here.
        /// </summary>
        void SetIKReactable(IIKReactable newIKReactable);
        /// <summary>
        /// Interpolation defaults to false, as in ICameraManager.SetFollowTarget.
        /// </summary>
        void ResetCameraFollowTarget(bool IsInterpolateCameraPosition = false);
        Transform GetSubShootVFXPoint();
        Transform GetMuzzleTransform();
        Vector3 GetProjectionMuzzlePoint();

        /// <summary>
        /// Returns a bone's position and rotation through two out parameters.
        /// </summary>
        void GetBodyPartPosRot(HumanBodyBones bone, out Vector3 position, out Quaternion rotation);

        void SetWeaponModel(GameObject model);
        void SetClothes(List<ClothesInfo> clothes);
        void ShowWeapon(bool visible);
        void ToggleHatAccessory(bool status);
    }
}
