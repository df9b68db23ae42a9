/*
 * Wraps a spawned NPC model in a Unity component. Setup makes the model a child of this object,
 * takes the dialer and pool from the injection context, gives the model's avatar to the serialized
 * Animator and registers itself as the collision receiver on each router of the model. DeInit
 * clears those links and returns any held weapon to the pool. Setup therefore has to run before
 * DeInit, PlaceWeaponInHand or OnCollisionEnter. Collisions are passed on to a filter together
 * with this NPC's id and the id of the other object's root, and the filter sends them through the
 * dialer.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
	public abstract class BaseNPCPresenter : MonoBehaviour, INPCPresenter, IWithID, ICollisionEnter
	{
		[SerializeField] private Animator animator;
		[SerializeField] private Collider mainCollider;
		
		protected GameObject ModelInstance;
		protected ModelHelper ModelHelper;
		protected Transform MuzzlePoint;
    
		private readonly CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();
    
		private IUniversalDialer universalDialer;
		private IPoolManager poolManager;
    
		private Transform weaponPlaceholder;
		private GameObject currentWeaponInHand;

		private int id;
    
		public int ID => id;
		
		public virtual void Setup(InjectroContext context, GameObject npcModel, Avatar modelAvatar, int npcId)
		{
			ModelInstance = npcModel;
			ModelHelper = npcModel.GetComponent<ModelHelper>();
        
			universalDialer = context.GetBean<IUniversalDialer>();
			poolManager = context.GetBean<IPoolManager>();
        
			id = npcId;

			// Copying the model's pose before parenting puts the presenter where the model already
			// stands. SetParent keeps world position by default, so the model does not move.
			transform.SetPositionAndRotation(npcModel.transform.position, npcModel.transform.rotation);
			npcModel.transform.SetParent(transform);

			// The serialized collider is replaced by the model's own collider. GetComponent yields
			// null if the model has none.
			mainCollider = npcModel.GetComponent<Collider>();

			animator.updateMode = AnimatorUpdateMode.Normal;
			animator.applyRootMotion = false;
			animator.avatar = null;
			animator.avatar = modelAvatar;
        
			weaponPlaceholder = ModelHelper.WeaponPlaceholder;

			foreach (CollisionEnterRouter router in ModelHelper.CollisionEnterRouters)
			{
				router.CollisionEnterReciever = this;
			}
		}

		public virtual void DeInit()
		{
			animator.avatar = null;
			mainCollider = null;

			// -1 marks a released presenter. OnCollisionEnter uses the same value for an object
			// with no IWithID.
			id = -1;
        
			if (currentWeaponInHand != null)
			{
				poolManager.ReturnToPool(currentWeaponInHand);
				currentWeaponInHand = null;
			}

			foreach (CollisionEnterRouter router in ModelHelper.CollisionEnterRouters)
			{
				router.CollisionEnterReciever = null;
			}
		}

		public void PlaceWeaponInHand(NPCWeaponConfig weaponConfig)
		{
			// The old weapon goes back to the pool first, so each NPC holds at most one pooled
			// weapon.
			if (currentWeaponInHand != null)
			{
				poolManager.ReturnToPool(currentWeaponInHand);
				currentWeaponInHand = null;
			}

			currentWeaponInHand = poolManager.GetFromPool(weaponConfig.Weapon.GameplayModelPrefab);
			currentWeaponInHand.transform.SetParent(weaponPlaceholder);
			currentWeaponInHand.transform.localPosition = weaponConfig.PositionOffset;
			currentWeaponInHand.transform.localRotation = weaponConfig.RotationOffset;

			// Grenades return before the muzzle lookup, so MuzzlePoint keeps its earlier value.
			if (weaponConfig.Weapon.WeaponType == WeaponType.Grenade)
			{
				return;
			}
			
			WeaponMuzzlePseudoTag weaponMuzzlePseudoTag =
				currentWeaponInHand.GetComponentInChildren<WeaponMuzzlePseudoTag>(true);
			MuzzlePoint = weaponMuzzlePseudoTag.transform;
		}
        
		public Animator GetAnimator()
		{
			return animator;
		}

		public Collider GetMainCollider()
		{
			return mainCollider;
		}

		public Transform GetTransform()
		{
			return transform;
		}
		
		public GameObject GetModel()
		{
			return ModelInstance;
		}

		public ModelHelper GetModelHelper()
		{
			return ModelHelper;
		}
        
		public Transform GetWeaponMuzzle()
		{
			return MuzzlePoint;
		}
		
		public void OnCollisionEnter(Collision collision)
		{
			// The hierarchy root is used, so a hit on any child collider maps to the owning
			// object's id. A root without IWithID gives -1.
			IWithID root = collision.transform.root.GetComponent<IWithID>();
			int collisionId = root?.ID ?? -1;
			
			collisionEnterFilter.Send(id, collisionId, collision, universalDialer);
		}
	}
}
