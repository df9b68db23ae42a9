using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Global.ShopUIPanel
{
	/// <summary>
	/// Preview model of the shop and the main menu. It is dressed like the player model (the first
	/// occupied slot of a clothes item shows its mesh, the other slots are hidden; an accessory
	/// sits on its first slot's placeholder), holds a weapon model and plays preview clips.
	/// Init must run before any other member.
	/// </summary>
	public class ShopMannequin : MonoBehaviour
	{
		[Serializable]
		public class SlotObjects
		{
			public ClothesSlot Slot;
			public Transform Placeholder;
			public SkinnedMeshRenderer Renderer;
		}

		/// <summary>
		/// The preview clip of the animator controller that Animate replaces.
		/// </summary>
		private const string PreviewClipName = "ShopPreview";
		private const string PreviewTrigger = "Preview";
		/// <summary>
		/// While set, the animator holds the last pose of the preview clip instead of going back
		/// to idle.
		/// </summary>
		private const string StayOnAnimationParameter = "StayOnAnimation";

		[SerializeField] private Animator animator;
		[SerializeField] private Transform weaponPlaceholder;
		[SerializeField] private List<SlotObjects> slots = new List<SlotObjects>();

		private IPoolManager poolManager;
		private List<ClothesInfo> defaultClothes = new List<ClothesInfo>();
		private readonly List<GameObject> accessoryModels = new List<GameObject>();
		private GameObject weaponModel;
		private AnimatorOverrideController overrideController;

		public void Init(IPoolManager poolManager, IDatabaseManager databaseManager)
		{
			this.poolManager = poolManager;
			defaultClothes = databaseManager.GetAllInfoByShopCategory<ClothesInfo>(ShopCategory.DefaultCloth);
			RedressToDefault();
		}

		/// <summary>
		/// Gives the weapon and accessory models back to the pool.
		/// </summary>
		public void DeInit()
		{
			RemoveWeapon();
			RemoveAccessories();
		}

		/// <summary>
		/// Replaces all clothes: default clothes first, then the given ones.
		/// </summary>
		public void SetClothes(List<ClothesInfo> clothes)
		{
			PutDefaultClothes();
			foreach (var cloth in clothes)
			{
				PutCloth(cloth);
			}
		}

		/// <summary>
		/// Replaces all accessories with the given ones.
		/// </summary>
		public void SetAccessories(List<ClothesInfo> accessories)
		{
			RemoveAccessories();
			foreach (var accessory in accessories)
			{
				PutAccessory(accessory);
			}
		}

		/// <summary>
		/// Default clothes only: accessories and the weapon are removed.
		/// </summary>
		public void RedressToDefault()
		{
			PutDefaultClothes();
			RemoveAccessories();
			RemoveWeapon();
		}

		/// <summary>
		/// Shows a copy of the given weapon prefab in the hand; null only removes the current one.
		/// </summary>
		public void SetWeaponModel(GameObject weaponPrefab)
		{
			RemoveWeapon();
			if (weaponPrefab == null)
			{
				return;
			}

			weaponModel = poolManager.GetFromPool(weaponPrefab);
			weaponModel.SetActive(true);
			PlaceOn(weaponModel.transform, weaponPlaceholder);
		}

		public void PutCloth(ClothesInfo cloth)
		{
			if (cloth == null || cloth.ClothesType != ClothesType.Clothes)
			{
				return;
			}

			ShowOnSlots(cloth);
		}

		public void PutAccessory(ClothesInfo accessory)
		{
			if (accessory == null || accessory.ClothesType != ClothesType.Accessory || !accessory.RiggedModelPrefab)
			{
				return;
			}

			Transform placeholder = GetSlot(accessory.OccupiedSlots.FirstOrDefault())?.Placeholder;
			if (placeholder == null)
			{
				return;
			}

			GameObject model = poolManager.GetFromPool(accessory.RiggedModelPrefab);
			model.SetActive(true);
			PlaceOn(model.transform, placeholder);
			accessoryModels.Add(model);
		}

		/// <summary>
		/// Plays the clip once; IdleAfterFinish goes back to idle after it, StayOnAnimation holds
		/// its last pose.
		/// </summary>
		public void Animate(AnimationClip clip, ShopPreviewAnimationType animationType)
		{
			if (clip == null)
			{
				return;
			}

			if (overrideController == null)
			{
				overrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
				animator.runtimeAnimatorController = overrideController;
			}

			overrideController[PreviewClipName] = clip;
			animator.SetBool(StayOnAnimationParameter, animationType == ShopPreviewAnimationType.StayOnAnimation);
			animator.SetTrigger(PreviewTrigger);
		}

		/// <summary>
		/// Copies the slot placeholders, renderers, weapon placeholder and animator of a player
		/// model, so the same model can serve as a mannequin.
		/// </summary>
		public void CloneFromPlayerModelHelper(PlayerModelHelper modelHelper)
		{
			animator = modelHelper.GetComponent<Animator>();
			weaponPlaceholder = modelHelper.WeaponPlaceholder;
			slots.Clear();

			foreach (ClothesSlot slot in Enum.GetValues(typeof(ClothesSlot)))
			{
				Transform placeholder = modelHelper.GetPlaceholder(slot);
				SkinnedMeshRenderer slotRenderer = modelHelper.GetRenderer(slot);
				if (placeholder != null || slotRenderer != null)
				{
					slots.Add(new SlotObjects { Slot = slot, Placeholder = placeholder, Renderer = slotRenderer });
				}
			}
		}

		private void PutDefaultClothes()
		{
			foreach (var cloth in defaultClothes)
			{
				ShowOnSlots(cloth);
			}
		}

		/// <summary>
		/// The first slot takes the item's mesh and materials, the other occupied slots are hidden.
		/// </summary>
		private void ShowOnSlots(ClothesInfo cloth)
		{
			for (int i = 0; i < cloth.OccupiedSlots.Length; i++)
			{
				SkinnedMeshRenderer slotRenderer = GetSlot(cloth.OccupiedSlots[i])?.Renderer;
				if (slotRenderer == null)
				{
					continue;
				}

				if (i == 0)
				{
					var source = cloth.RiggedModelPrefab.GetComponent<SkinnedMeshRenderer>();
					slotRenderer.gameObject.SetActive(true);
					slotRenderer.sharedMesh = source.sharedMesh;
					slotRenderer.sharedMaterials = source.sharedMaterials;
				}
				else
				{
					slotRenderer.gameObject.SetActive(false);
				}
			}
		}

		private SlotObjects GetSlot(ClothesSlot slot)
		{
			return slots.Find(x => x.Slot == slot);
		}

		private void RemoveWeapon()
		{
			if (weaponModel != null)
			{
				poolManager.ReturnToPool(weaponModel);
				weaponModel = null;
			}
		}

		private void RemoveAccessories()
		{
			foreach (var model in accessoryModels)
			{
				poolManager.ReturnToPool(model);
			}

			accessoryModels.Clear();
		}

		private static void PlaceOn(Transform model, Transform placeholder)
		{
			model.SetParent(placeholder);
			model.localPosition = Vector3.zero;
			model.localRotation = Quaternion.identity;
			model.localScale = Vector3.one;
		}
	}
}
