/*
 * Wraps a player model instance in a Unity object that carries its animator, weapon, clothes and
 * collision hooks. Setup must run first: it stores the ID, pulls the camera, player, dialer and
 * mesh-combiner services from the injection context, places the model under this object, and reads
 * the colliders and weapon placeholder from the model's PlayerModelHelper. DeInit undoes this and
 * clears the helper. Weapon visibility is kept in a field so that it still applies when a weapon
 * model is attached later. SetClothes resets the model to the default clothes, applies the new
 * list and then merges the skinned meshes, while collisions from the model's routers and this
 * object's triggers go to the dialer and the player manager.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.MeshCombiner;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using UnityEngine;
using UnityEngine.AI;

#endregion

namespace Brarorix.Top.Mission.Player
{
    public abstract class BasePlayerPresenter : MonoBehaviour, IPlayerPresenter, IWithID, ICollisionEnter
    {
        [SerializeField] protected Animator Animator;

        [SerializeField] protected IKReceiver PlayerIKReceiver;
        
        /// <summary>
        /// Assigned from the model in Setup and set to null in DeInit, so every member that uses it
        /// needs a completed Setup.
        /// </summary>
        protected PlayerModelHelper ModelHelper;
        protected ICameraManager CameraManager;

        private IPlayerManager playerManager;
        private IUniversalDialer universalDialer;
        private ISkinnedMeshCombiner skinnedMeshCombiner;

        private Collider mainCollider;
        private Collider[] allColliders;
        private GameObject currentPlayerObject;
        private Transform currentWeaponPlaceholder;
        private Transform currentWeaponMuzzle;
        private Transform currentSleevesThrowPoint;
        /// <summary>
        /// Loaded from the database on the first Setup only; the ??= keeps the same list across
        /// later Setup calls.
        /// </summary>
        private List<ClothesInfo> defaultClothes;

        private GameObject weaponModel;
        private RuntimeAnimatorController animationControllerInstance;

        private readonly CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();

        /// <summary>
        /// Negative one marks a presenter that is not set up; Setup stores the real ID and DeInit
        /// restores -1.
        /// </summary>
        private int playerID = -1;

        /// <summary>
        /// Starts as true, so a weapon attached before any ShowWeapon call is shown.
        /// </summary>
        private bool weaponVisible = true;

        public abstract NavMeshAgent GetNavMeshAgent();
        public abstract Rigidbody GetRigidbody();
        public abstract PlayerModelType UsedModelType();

        public int ID => playerID;

        public void GetBodyPartPosRot(HumanBodyBones bone, out Vector3 position, out Quaternion rotation)
        {
            // Reads the bone from the current model, so it needs Setup, and the helper must return
            // a transform for that bone or the next line throws.
            var bonePart = ModelHelper.GetBoneTransform(bone);
            position = bonePart.position;
            rotation = bonePart.rotation;
        }
        
        public void SetWeaponModel(GameObject model)
        {
            weaponModel = model;
            model.transform.SetParent(currentWeaponPlaceholder);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            // The muzzle tag is searched for in inactive children too and must exist, because its
            // transform is read without a null check; the sub-shoot point is optional and stays
            // null when its tag is absent.
            currentWeaponMuzzle = model.GetComponentInChildren<WeaponMuzzlePseudoTag>(true).transform;
            currentSleevesThrowPoint = model.GetComponentInChildren<WeaponSubShootVFXPseudoTag>(true)?.transform;
            // Reapplies the stored visibility, so a ShowWeapon(false) made before the model
            // arrived also hides the new model.
            ShowWeapon(weaponVisible);
        }

        public void ShowWeapon(bool visible)
        {
            // With no weapon model only the visibility is stored, for the model set later.
            weaponVisible = visible;
            if (weaponModel == null) return;
            weaponModel.SetActive(visible);
        }

        public void ToggleHatAccessory(bool status)
        {
            ModelHelper.ToggleHatAccessory(status);
        }

        public virtual Transform GetCameraTarget()
        {
            return GetTransform();
        }

        public virtual void Setup(int id, InjectroContext context, GameObject playerModelInstance, Avatar animatorAvatar)
        {
            playerID = id;
            
            // DeInit deactivates this object, so Setup turns it back on before use.
            gameObject.SetActive(true);

            CameraManager = context.GetBean<ICameraManager>();
            playerManager = context.GetBean<IPlayerManager>();
            universalDialer = context.GetBean<IUniversalDialer>();
            skinnedMeshCombiner = context.GetBean<ISkinnedMeshCombiner>();

            defaultClothes ??= context.GetBean<IDatabaseManager>().GetAllInfoByShopCategory<ClothesInfo>(ShopCategory.DefaultCloth);

            currentPlayerObject = playerModelInstance;
            ModelHelper = currentPlayerObject.GetComponent<PlayerModelHelper>();
            currentWeaponPlaceholder = ModelHelper.WeaponPlaceholder;
            // The first helper collider becomes the main collider, so the helper's array must have
            // at least one entry.
            mainCollider = ModelHelper.Colliders[0];
            allColliders = ModelHelper.Colliders;
            
            // Order matters: this object is detached and moved onto the model's pose first, and
            // then the model is parented with its world pose kept, so its local position becomes
            // zero and its local rotation identity relative to this object.
            transform.SetParent(null);
            transform.SetPositionAndRotation(currentPlayerObject.transform.position, currentPlayerObject.transform.rotation);
            currentPlayerObject.transform.SetParent(transform);
            Animator.avatar = animatorAvatar;

            // Makes every router on the model deliver its collisions to OnCollisionEnter below.
            foreach (var c in ModelHelper.CollisionEnterRouters)
            {
                c.CollisionEnterReciever = this;
            }
        }
        
        public virtual void DeInit()
        {
            playerID = -1;

            // The model is detached before this object is deactivated, so it stays active and is
            // left in the scene at its current pose.
            currentPlayerObject.transform.SetParent(null);
            transform.SetParent(null);
            gameObject.SetActive(false);

            Animator.avatar = null;
            currentPlayerObject = null;
            
            // The routers are unhooked while ModelHelper is still set, because the loop reads them
            // from it; the helper is cleared only afterwards.
            foreach (var c in ModelHelper.CollisionEnterRouters)
            {
                c.CollisionEnterReciever = null;
            }
            
            ModelHelper = null;
        }

        /// <summary>
        /// Each call gives the animator its own copy of the controller and destroys the previous
        /// copy, so copies do not build up; a controller named Run becomes RunInstance.
        /// </summary>
        public void SetAnimatorController(RuntimeAnimatorController newController)
        {
            if (animationControllerInstance != null)
            {
                Destroy(animationControllerInstance);
            }

            animationControllerInstance = Instantiate(newController);
            animationControllerInstance.name = newController.name + "Instance";
            Animator.runtimeAnimatorController = animationControllerInstance;
        }

        public Animator GetAnimator()
        {
            return Animator;
        }

        public Transform GetTransform()
        {
            return transform;
        }

        public Collider GetMainCollider()
        {
            return mainCollider;
        }

        public PlayerModelHelper GetModelHelper()
        {
            return ModelHelper;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, so calling twice with the same list
        /// repeats every collider.
        /// </summary>
        public void GetPlayerColliders(ref List<Collider> listToFill)
        {
            for (var i = 0; i < allColliders.Length; i++)
            {
                listToFill.Add(allColliders[i]);
            }
        }

        public void SetIKReactable(IIKReactable newIKReactable)
        {
            PlayerIKReceiver.SetIKReactable(newIKReactable);
        }

        /// <summary>
        /// Points the camera at GetCameraTarget, which subclasses can override, and then resets the
        /// camera mode.
        /// </summary>
        public virtual void ResetCameraFollowTarget(bool IsInterpolateCameraPosition = false)
        {
            CameraManager.SetFollowTarget(GetCameraTarget(), IsInterpolateCameraPosition);
            CameraManager.ResetMode();
        }

        public Transform GetMuzzleTransform()
        {
            return currentWeaponMuzzle;
        }

        public Transform GetSubShootVFXPoint()
        {
            return currentSleevesThrowPoint;
        }

        /// <summary>
        /// Muzzle position projected on player transform plane
        /// </summary>
        public Vector3 GetProjectionMuzzlePoint()
        {
            var position = GetMuzzleTransform().position;
            // Works in the model's local space: a muzzle at local (0.3, 1.2, 0.8) becomes (0.3,
            // 1.2, 0) and is turned back into world space, which gives a point on the plane
            // through the model's origin spanned by its local x and y axes. It needs a weapon
            // model with a muzzle.
            position = currentPlayerObject.transform.InverseTransformPoint(position);
            position.z = 0;
            position = currentPlayerObject.transform.TransformPoint(position);
            return position;
        }

        public void SetClothes(List<ClothesInfo> clothes)
        {
            // Undressing first restores the defaults and removes placed accessories, so no item
            // from the previous list remains; the meshes are combined only after every renderer
            // has its final mesh.
            UndressModel();
            DressModel(clothes);
            skinnedMeshCombiner.CombineSkinMeshes(currentPlayerObject);
        }

        public void OnCollisionEnter(Collision collision)
        {
            // Until the first Setup the dialer is null and collisions are ignored.
            if (universalDialer == null) return;
            
            // The other object's root is checked, so a hit on any child collider of a presenter
            // reports that presenter's ID; objects without IWithID report -1.
            var otherPresenter = collision.transform.root.GetComponent<IWithID>();
            var otherID = otherPresenter == null ? -1 : otherPresenter.ID;

            collisionEnterFilter.Send(playerID, otherID, collision, universalDialer);
        }

        private void DressModel(List<ClothesInfo> clothes)
        {
            foreach (var cl in clothes)
            {
                // Clothes types other than these two are skipped.
                switch (cl.ClothesType)
                {
                    case ClothesType.Clothes:
                        EquipClothes(cl);
                        break;
                    case ClothesType.Accessory:
                        EquipAccessory(cl);
                        break;
                }
            }
        }

        private void ClearPlaceholder(Transform placeholder)
        {
            if (placeholder == null) return;

            // Unity's Destroy takes effect after the current frame update, so childCount and the
            // indexes stay stable while the loop runs.
            for (var i = 0; i < placeholder.childCount; i++)
            {
                Destroy(placeholder.GetChild(i)
                    .gameObject);
            }
        }

        private void UndressModel()
        {
            // Each default item puts its mesh and materials on the renderer of its first slot and
            // hides the renderers of its other slots; after that every placeholder is emptied,
            // which removes attached accessories.
            foreach (var cl in defaultClothes)
            {
                for (var i = 0; i < cl.OccupiedSlots.Length; i++)
                {
                    var renderer = ModelHelper.GetRenderer(cl.OccupiedSlots[i]);

                    if (i == 0)
                    {
                        // A missing renderer for the first slot skips only that slot, and the loop
                        // goes on with the next one.
                        if (renderer == null) continue;
                        renderer.gameObject.SetActive(true);
                        renderer.sharedMesh = cl.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                        renderer.sharedMaterials = cl.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                    }
                    else
                    {
                        renderer.gameObject.SetActive(false);
                    }
                }
            }

            foreach (var p in ModelHelper.GetAllPlaceHolders())
            {
                ClearPlaceholder(p);
            }
        }

        private void EquipClothes(ClothesInfo clothes)
        {
            // Uses the same slot rule as the defaults: for an item occupying slots A and B, A's
            // renderer shows the item's mesh and materials and B's renderer is hidden. Where slots
            // overlap, the item later in the list wins, because each assignment replaces the
            // earlier state.
            for (var i = 0; i < clothes.OccupiedSlots.Length; i++)
            {
                var renderer = ModelHelper.GetRenderer(clothes.OccupiedSlots[i]);

                if (i == 0)
                {
                    if (renderer == null) continue;
                    renderer.gameObject.SetActive(true);
                    renderer.sharedMesh = clothes.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>().sharedMesh;
                    renderer.sharedMaterials = clothes.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>().sharedMaterials;
                }
                else
                {
                    renderer.gameObject.SetActive(false);
                }
            }
        }

        private void EquipAccessory(ClothesInfo accessory)
        {
            if (accessory == null || accessory.ClothesType != ClothesType.Accessory) return;
            // Only the first occupied slot chooses the placeholder; an empty slot list passes the
            // element type's default value to GetPlaceholder.
            var accessoryPlaceholder = ModelHelper.GetPlaceholder(accessory.OccupiedSlots.FirstOrDefault());
            if (accessoryPlaceholder == null) return;
            
            GameObject modelInstance;
            // Unity's object check treats a missing or destroyed prefab as false, which logs an
            // error and attaches nothing.
            if (accessory.RiggedModelPrefab)
            {
                modelInstance = Instantiate(accessory.RiggedModelPrefab, accessoryPlaceholder);
            }
            else
            {
                Debug.LogError("Accessory model does not exist.");
                return;
            }
            
            // Resets the transform relative to the placeholder, so the accessory sits exactly on
            // it whatever the prefab's own transform.
            modelInstance.transform.localPosition = Vector3.zero;
            modelInstance.transform.localRotation = Quaternion.identity;
            modelInstance.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Send trigger enter event to PlayerManager
        /// </summary>
        private void OnTriggerEnter(Collider col)
        {
            // Relies on playerManager having been set in Setup.
            playerManager.PresenterEnterInTrigger(col);
        }

        /// <summary>
        /// Send trigger exit event to PlayerManager
        /// </summary>
        private void OnTriggerExit(Collider col)
        {
            playerManager.PresenterExitFromTrigger(col);
        }
    }
}
