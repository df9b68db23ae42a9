/*
 * Keeps the player's equipped clothes and weapons during a mission and runs the current weapon's
 * ammo and reload cycle. The weapon list is rebuilt from the slots manager with the default
 * weapons first. Choosing a weapon turns its WeaponInfo into a ResultingWeapon whose damage, fire
 * rate, reload speed and clip size are scaled by stat bonuses. Loaded ammo is written to both the
 * info and the computed weapon, while carried ammo is mirrored to storage; reloads are timed in
 * Update and announced through the event controller and the actor processor. Quest and vehicle
 * weapons lock switching and turn on infinite ammo, under which the ammo getters report 999 and
 * the setters do nothing. Update and the ammo members read the current weapon, which is first set
 * in PostResolved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Mission.Inventory
{
    [Singleton]
    [PostResolveDependency(typeof(IInputManager), typeof(IStorageManager), typeof(ICanvasManager),
        typeof(IPreferenceManager))]
    public class InventoryManager : MonoBehaviour, IInventoryManager, IPostResolved
    {
        /// <summary>
        /// Dispatches the ammo-count, current-weapon and clothes events to listeners registered
        /// through AddListener.
        /// </summary>
        private readonly EventController<InventoryEvent, InventoryEventParametrs> eventController =
            new EventController<InventoryEvent, InventoryEventParametrs>();

        private readonly List<ClothesInfo> equippedClothes = new List<ClothesInfo>();
        /// <summary>
        /// Rebuilt by InitEquippedStuff with the serialized default weapons first, then any slot
        /// weapons in their order; currentWeaponIndex indexes this list.
        /// </summary>
        private readonly List<WeaponInfo> equippedWeapons = new List<WeaponInfo>();
        [SerializeField] private WeaponInfo[] defaultWeapons;
        [SerializeField] private UsableRepairKit usableRepairKit;
        [SerializeField] private UsableArmor usableArmor;
        [SerializeField] private UsableMedKit usableMedKit;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IStorageManager storageManager;
        [Inject] private IInputManager inputManager;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ICanvasManager canvasManager;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IStatsManager statsManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private ISlotsManager slotsManager;
        [Inject] private IPlayerShootManager playerShootManager;

        private GameObject currentWeaponModel;
        /// <summary>
        /// Set to -1 while a quest weapon is equipped, so it never matches a real list index.
        /// </summary>
        private int currentWeaponIndex;
        private WeaponInfo currentWeapon;
        /// <summary>
        /// Stat-scaled copy of currentWeapon, which GetCurrentWeapon hands to shooting code.
        /// </summary>
        private ResultingWeapon calculatedWeapon;
        /// <summary>
        /// Storage item id of the current ranged weapon's ammo; left as it was when a melee weapon
        /// is chosen.
        /// </summary>
        private string ammoType;

        /// <summary>
        /// Loaded rounds, read as 0 for a computed weapon that is not ranged. The setter writes
        /// both the WeaponInfo and the computed copy so the count survives a switch: GetWeaponAmmo
        /// reads it from the info, and a recomputed weapon copies it back.
        /// </summary>
        private int CartridgeAmmo
        {
            get
            {
                if (infinityAmmo) return 999;
                return calculatedWeapon is IRangeWeapon rangeWeapon ? rangeWeapon.CartridgeAmmo : 0;
            }
            set
            {
                if (infinityAmmo) return;
                ((IRangeWeapon) currentWeapon).CartridgeAmmo = value;
                ((IRangeWeapon) calculatedWeapon).CartridgeAmmo = value;
            }
        }

        /// <summary>
        /// Cached storage count for ammoType; OnChangeItemCount refreshes it without writing back
        /// to storage.
        /// </summary>
        private int ammoCount;

        /// <summary>
        /// Carried rounds that are not loaded; each set is pushed to storage under ammoType.
        /// </summary>
        private int CarriedAmmo
        {
            get => ammoCount;
            set
            {
                if (infinityAmmo) return;
                ammoCount = value;
                storageManager.SetItemCount(ammoType, ammoCount);
            }
        }

        /// <summary>
        /// 999 under infinite ammo, otherwise the stat-scaled clip size of the computed weapon.
        /// </summary>
        private int CartrigeClipSize => infinityAmmo
            ? 999
            : ((IRangeWeapon) calculatedWeapon).CartridgeClipSize;

        /// <summary>
        /// -1 is the sentinel for no reload in progress; StartReloading sets a future Time.time and
        /// AbortReloading restores -1.
        /// </summary>
        private bool IsReloading => !Equals(reloadStopTime, -1f);
        private float reloadStopTime = -1f;
        private List<IInfo> allEquippedItems = new List<IInfo>();
                

        private bool questWeaponEquiped;
        private bool infinityAmmo;
        /// <summary>
        /// False while a quest or vehicle weapon is active; it blocks switching and makes the
        /// sprite list show only the current weapon.
        /// </summary>
        private bool canChangeWeapon = true;

        private float ReloadTime =>
            ShootUtils.GetRechargeTime((IRangeWeapon) calculatedWeapon);


        /// <summary>
        /// Builds the equipment and chooses a weapon before subscribing input, so the handlers and
        /// Update find a current weapon.
        /// </summary>
        public void PostResolved()
        {
            InitEquippedStuff();

            inputManager.SubscribeToInputEvent(InputType.ChangeWeapon, ChangeWeaponInput);
            inputManager.SubscribeToInputEvent(InputType.UseRepaitKit, UseRepairKitInput);
            inputManager.SubscribeToInputEvent(InputType.UseArmor, UseArmorInput);
            inputManager.SubscribeToInputEvent(InputType.UseMedKit, UseMedKitInput);

            // Any slot equipment change rebuilds both lists and re-applies the current weapon.
            slotsManager.AddListener<SlotsEquipmentEvent>(equipmentEvent => { InitEquippedStuff(); });

            storageManager.AddListener<StorageChangeCountEvent>(OnChangeItemCount);
            usableRepairKit.InitItem(storageManager, preferenceManager, canvasManager, currentActorProcessor,
                soundManager);
            usableArmor.InitItem(storageManager, preferenceManager, canvasManager, playerManager, soundManager);
            usableMedKit.InitItem(storageManager, preferenceManager, canvasManager, playerManager, soundManager);
        }

        public void AddListener<TA>(Action<InventoryEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : InventoryEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<InventoryEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : InventoryEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }


        public int GetTotalAmmo() => infinityAmmo ? 999 : CarriedAmmo;

        public int GetLoadedAmmo() => infinityAmmo ? 999 : CartridgeAmmo;

        /// <summary>
        /// Appends to listToFill without clearing it. When switching is locked, only the current
        /// weapon's icon is added, with index 0.
        /// </summary>
        public void GetAllEquippedWeaponsSprites(ref List<Sprite> listToFill, out int currentIndex)
        {
            if (!canChangeWeapon)
            {
                listToFill.Add(currentWeapon.Icon);
                currentIndex = 0;
            }
            else
            {
                for (int i = 0; i < equippedWeapons.Count; i++)
                {
                    var weapon = equippedWeapons[i];
                    listToFill.Add(weapon.Icon);
                }

                currentIndex = currentWeaponIndex;
            }
        }

        /// <summary>
        /// Under infinite ammo the index is ignored and the result describes the current weapon.
        /// Otherwise it reads the loaded count stored on the info at index and the carried count
        /// from storage, returning false for an out-of-range index or a non-ranged weapon.
        /// </summary>
        public bool GetWeaponAmmo(int index, out PlayerWeaponAmmo weaponAmmo)
        {
            if (infinityAmmo)
            {
                weaponAmmo = new PlayerWeaponAmmo();
                if (!(currentWeapon is RangeWeaponInfo rangeWeapon)) return false;
                weaponAmmo.CartridgeAmmo = 999;
                weaponAmmo.TotalAmmo = 999;
                return true;
            }

            weaponAmmo = new PlayerWeaponAmmo();
            if (index >= equippedWeapons.Count) return false;

            var rangeWeaponInfo = equippedWeapons[index] as RangeWeaponInfo;
            if (rangeWeaponInfo == null)
            {
                return false;
            }

            weaponAmmo.CartridgeAmmo = rangeWeaponInfo.CartridgeAmmo;
            weaponAmmo.TotalAmmo = storageManager.GetItemCount(rangeWeaponInfo.AmmoType);
            return true;
        }

        /// <summary>
        /// Starts a reload when the clip is empty and rounds are carried, yet still returns false
        /// that time: loaded 0 with carried 12 starts the timer and reports not ready until
        /// FinishReloading refills the clip. Melee weapons are never reported ready unless infinite
        /// ammo is on.
        /// </summary>
        public bool IsAvailableToShoot()
        {
            if (infinityAmmo) return true;
            if (currentWeapon.WeaponType == WeaponType.Melee) return false;
            if (GetLoadedAmmo() == 0 && CarriedAmmo > 0)
            {
                StartReloading();
            }

            return CartridgeAmmo >= 1 && !IsReloading;
        }

        public IWeapon GetCurrentWeapon()
        {
            return calculatedWeapon;
        }

        public WeaponInfo GetCurrentWeaponInfo()
        {
            return currentWeapon;
        }

        /// <summary>
        /// Spends one loaded round and tells listeners; does nothing at zero or under infinite
        /// ammo.
        /// </summary>
        public void DecreaseAmmo()
        {
            if (infinityAmmo) return;
            if (CartridgeAmmo < 1) return;
            CartridgeAmmo--;
            eventController.RaiseEvent<ChangeAmmoCountEvent>(new InventoryEventParametrs
            {
                AmmoParametrs = new InventoryEventParametrs.AmmoEventParametrs
                    {CurrentAmmoCount = CartridgeAmmo, TotalAmmoCount = CarriedAmmo}
            });
        }

        public bool CanChangeWeapon()
        {
            return canChangeWeapon;
        }

        /// <summary>
        /// Duplicates are ignored, and anything already worn in a slot the new item occupies is
        /// taken off first.
        /// </summary>
        public void ClothesTakeOn(ClothesInfo clothesToTakeOn)
        {
            if (equippedClothes.Contains(clothesToTakeOn)) return;
            TakeExcessClothesOff(clothesToTakeOn);
            slotsManager.EquipItem(clothesToTakeOn.GetName());
            equippedClothes.Add(clothesToTakeOn);
        }

        public void ClothesTakeOff(ClothesInfo clothesToTakeOff)
        {
            if (!equippedClothes.Contains(clothesToTakeOff)) return;
            slotsManager.UnequipItem(clothesToTakeOff.GetName());
            equippedClothes.Remove(clothesToTakeOff);
        }

        public void ReplaceWeapon(int weaponIndex)
        {
            // Passing the current index does nothing, so re-selecting a weapon does not reset its
            // reload.
            if (currentWeaponIndex == weaponIndex || !canChangeWeapon) return;
            ReplaceWeapon(equippedWeapons[weaponIndex]);
            currentWeaponIndex = weaponIndex;
        }

        public void SwitchWeapon(bool toRight)
        {
            if (!canChangeWeapon) return;
            var difference = toRight ? 1 : -1;
            // Adding Count keeps the value non-negative before %, since C# % keeps the sign of the
            // left operand. With 3 weapons, moving left from 0 gives 0 - 1 + 3 = 2, and moving
            // right from 2 gives 6 % 3 = 0.
            var newWeaponIndex = currentWeaponIndex + difference + equippedWeapons.Count;
            newWeaponIndex %= equippedWeapons.Count;
            ReplaceWeapon(newWeaponIndex);
        }

        public void UnequipQuestWeapon()
        {
            // Flags are cleared before ReplaceWeapon(0) because that overload returns early while
            // canChangeWeapon is false; the stored index of -1 makes sure it differs from 0.
            if (!questWeaponEquiped) return;
            questWeaponEquiped = false;
            infinityAmmo = false;
            canChangeWeapon = true;
            ReplaceWeapon(0);
        }

        public void EquipQuestWeapon(string nameWeapon)
        {
            var weapon = databaseManager.GetInfo<WeaponInfo>(nameWeapon);
            // Throws for any weapon outside the quest category.
            if(weapon.ShopCategory != ShopCategory.QuestWeapon) throw new Exception("Non questWeapon!!!");
            questWeaponEquiped = true;
            infinityAmmo = true;
            canChangeWeapon = false;
            // -1 makes a later ReplaceWeapon(0) differ from the current index, and
            // InitEquippedStuff skips re-selecting while switching is locked.
            currentWeaponIndex = -1;
            ReplaceWeapon(weapon);
        }

        /// <summary>
        /// The vehicle weapon goes into a shoot-manager slot; currentWeapon and its ammo are left
        /// as they were, and only infinite ammo and the switch lock change.
        /// </summary>
        public void EquipVehicleWeapon(string nameWeapon,Transform[] muzzles,int slotNumber =0)
        {
            if(string.IsNullOrEmpty(nameWeapon)) throw new ArgumentNullException();
            var weapon = databaseManager.GetInfo<WeaponInfo>(nameWeapon);
            if(weapon.ShopCategory != ShopCategory.VehicleWeapon) throw new Exception("Non Vehicle weapon!!!");
            var processedWeapon = CalculateWeapon(weapon);
            infinityAmmo = true;
            canChangeWeapon = false;
            playerShootManager.EquipSlotWeapon(processedWeapon,muzzles,slotNumber);    
        }

        public void UnequipVehicleWeapon()
        {
            infinityAmmo = false;
            canChangeWeapon = true;
            playerShootManager.UnequipAllVehicleSlotWeapon();
        }

        public void ToggleInfinityAmmo(bool status) => infinityAmmo = status;
        
        /// <summary>
        /// Drops any reload in progress before the swap. For non-melee weapons, the ammo type and
        /// carried count are read from storage first. The computed weapon is then rebuilt, copying
        /// the loaded count stored on the info, and listeners receive it.
        /// </summary>
        private void ReplaceWeapon(WeaponInfo info)
        {
            AbortReloading();
            currentWeapon = info;
            if (currentWeapon.WeaponType != WeaponType.Melee)
            {
                ammoType = ((IRangeWeapon)  currentWeapon).AmmoType;
                CarriedAmmo = questWeaponEquiped ? 999 : storageManager.GetItemCount(ammoType);
            }

            calculatedWeapon = CalculateWeapon(currentWeapon);
            eventController.RaiseEvent<ChangeCurrentWeaponEvent>(new InventoryEventParametrs
            {
                WeaponParametrs = new InventoryEventParametrs.WeaponEventParametrs
                {
                    NewCurrentWeapon = calculatedWeapon
                }
            });
        }

        /// <summary>
        /// Clears and refills both lists from the slots manager, defaults first. When switching is
        /// allowed the index is clamped into range (index 4 with 3 weapons becomes 2), and that
        /// weapon is re-applied even if unchanged, which recomputes its stats.
        /// </summary>
        private void InitEquippedStuff()
        {
            allEquippedItems.Clear();
            equippedClothes.Clear();
            equippedWeapons.Clear();
            slotsManager.GetAllEquippedItems(ref allEquippedItems);
            equippedWeapons.AddRange(defaultWeapons);

            for (int i = 0; i < allEquippedItems.Count; i++)
            {
                IInfo info = allEquippedItems[i];
                if (info is ClothesInfo clothesInfo) equippedClothes.Add(clothesInfo);
                if (info is WeaponInfo weaponInfo) equippedWeapons.Add(weaponInfo);
            }

            if (canChangeWeapon)
            {
                currentWeaponIndex = Mathf.Clamp(currentWeaponIndex, 0, equippedWeapons.Count - 1);
                ReplaceWeapon(equippedWeapons[currentWeaponIndex]);
            }

            eventController.RaiseEvent<ChangeClothEvent>(new InventoryEventParametrs());
        }

        /// <summary>
        /// Builds the type-specific computed weapon, then scales damage by the damage stat: damage
        /// 10 with bonus 0.25 becomes 12.5. A weapon type outside the three cases keeps a plain
        /// ResultingWeapon with no fields filled before scaling.
        /// </summary>
        private ResultingWeapon CalculateWeapon(WeaponInfo weaponInfo)
        {
            ResultingWeapon processedWeapon = new ResultingWeapon();
            switch (weaponInfo.WeaponType)
            {
                case WeaponType.Melee:
                    processedWeapon = CalculateMeleeWeapon(weaponInfo);
                    break;
                case WeaponType.Range:
                    processedWeapon = CalculateRangeWeapon(weaponInfo);
                    break;
                case WeaponType.Projectile:
                    processedWeapon = CalculateProjectileWeapon(weaponInfo);
                    break;
            }

            var damageStatBonus = statsManager.GetStatValue(weaponInfo.DamageStat);
            processedWeapon.Damage *= 1f + damageStatBonus;
            
            return processedWeapon;
        }
        

        /// <summary>
        /// Applies the same bonuses as CalculateRangeWeapon, but to the projectile type. Clip size
        /// is rounded to whole rounds, so 30 with bonus 0.2 gives 36.
        /// </summary>
        private ResultingWeapon CalculateProjectileWeapon(WeaponInfo weaponInfo)
        {
            var resultingWeapon = new ProjectileResultingWeapon();
            resultingWeapon.FillWeaponFields(weaponInfo);
            var info = (ProjectileWeaponInfo) weaponInfo;

            var fireRateBonus = statsManager.GetStatValue(info.FireRateStat);
            resultingWeapon.FireRate *= 1f + fireRateBonus;

            var reloadSpeedBonus = statsManager.GetStatValue(info.ReloadSpeedStat);
            resultingWeapon.ReloadSpeed *= 1f + reloadSpeedBonus;

            var cartridgeClipSizeBonus = statsManager.GetStatValue(info.CartridgeClipSizeStat);
            resultingWeapon.CartridgeClipSize =
                Mathf.RoundToInt(resultingWeapon.CartridgeClipSize * (1f + cartridgeClipSizeBonus));

            return resultingWeapon;
        }

        /// <summary>
        /// Fire rate and reload speed are multiplied by one plus their stat bonus; the cast
        /// requires a RangeWeaponInfo.
        /// </summary>
        private ResultingWeapon CalculateRangeWeapon(WeaponInfo weaponInfo)
        {
            var resultingWeapon = new RangedResultingWeapon();
            resultingWeapon.FillWeaponFields(weaponInfo);
            var info = (RangeWeaponInfo) weaponInfo;

            var fireRateBonus = statsManager.GetStatValue(info.FireRateStat);
            resultingWeapon.FireRate *= 1f + fireRateBonus;

            var reloadSpeedBonus = statsManager.GetStatValue(info.ReloadSpeedStat);
            resultingWeapon.ReloadSpeed *= 1f + reloadSpeedBonus;

            var cartridgeClipSizeBonus = statsManager.GetStatValue(info.CartridgeClipSizeStat);
            resultingWeapon.CartridgeClipSize =
                Mathf.RoundToInt(resultingWeapon.CartridgeClipSize * (1f + cartridgeClipSizeBonus));

            return resultingWeapon;
        }

        /// <summary>
        /// Melee weapons get no stat bonus beyond the damage scaling in CalculateWeapon.
        /// </summary>
        private ResultingWeapon CalculateMeleeWeapon(WeaponInfo weaponInfo)
        {
            var resultingWeapon = new MeleeResultingWeapon();
            resultingWeapon.FillWeaponFields(weaponInfo);
            return resultingWeapon;
        }

        private void OnDestroy()
        {
            inputManager.UnsubscribeFromInputEvent(InputType.ChangeWeapon, ChangeWeaponInput);
        }

        /// <summary>
        /// Finishes a due reload and ticks the three usable items every frame; reloadStopTime &gt;
        /// 0 excludes the -1 sentinel.
        /// </summary>
        private void Update()
        {
            if (currentWeapon.WeaponType != WeaponType.Melee && reloadStopTime > 0 && Time.time >= reloadStopTime)
            {
                FinishReloading();
            }

            usableRepairKit.ProcessUpdate();
            usableArmor.ProcessUpdate();
            usableMedKit.ProcessUpdate();
        }

        /// <summary>
        /// Ignored while a reload is running, when nothing is carried, or when the clip is full.
        /// Otherwise it sets the finish time from the stat-scaled reload time and tells the actor.
        /// </summary>
        private void StartReloading()
        {
            if (reloadStopTime > 0 || CarriedAmmo == 0 || CartridgeAmmo == CartrigeClipSize) return;

            reloadStopTime = Time.time + ReloadTime;
            currentActorProcessor.HandleInteractEvent(new PlayerStartReloadEvent());
        }

        /// <summary>
        /// Pours the loaded rounds back into the carried pool, then refills up to the clip size.
        /// With clip 30, loaded 5 and carried 50, carried becomes 55, then loaded 30 and carried
        /// 25. With carried 10 instead it becomes 15, then loaded 15 and carried 0. Listeners and
        /// the actor are then told, and the sentinel is restored.
        /// </summary>
        private void FinishReloading()
        {
            if (!infinityAmmo)
            {
                CarriedAmmo += CartridgeAmmo;
                CartridgeAmmo = CartrigeClipSize < CarriedAmmo ? CartrigeClipSize : CarriedAmmo;
                CarriedAmmo -= CartridgeAmmo;
            }

            eventController.RaiseEvent<ChangeAmmoCountEvent>(new InventoryEventParametrs
            {
                AmmoParametrs = new InventoryEventParametrs.AmmoEventParametrs
                    {CurrentAmmoCount = CartridgeAmmo, TotalAmmoCount = CarriedAmmo}
            });

            currentActorProcessor.HandleInteractEvent(new PlayerEndReloadEvent());
            AbortReloading();
        }

        private void AbortReloading()
        {
            reloadStopTime = -1f;
        }


        /// <summary>
        /// Collects first and removes afterwards, because ClothesTakeOff changes equippedClothes,
        /// which the inner loop enumerates. An item sharing several slots with the new one is
        /// collected more than once, so its later removals are skipped.
        /// </summary>
        private void TakeExcessClothesOff(ClothesInfo clothesToTakeOn)
        {
            var clothesToTakeOff = new List<ClothesInfo>();
            foreach (var slot in clothesToTakeOn.OccupiedSlots)
            {
                foreach (var info in equippedClothes)
                {
                    if (!info.OccupiedSlots.Contains(slot)) continue;
                    clothesToTakeOff.Add(info);
                }
            }

            foreach (var clothes in clothesToTakeOff)
            {
                if (!equippedClothes.Contains(clothes)) continue;
                ClothesTakeOff(clothes);
            }
                                
        }

        private void ChangeWeaponInput(float value)
        {
            // Only exact values of ±1 count; +1 moves right and -1 moves left.
            if (Mathf.Abs(value) != 1) return;
            SwitchWeapon(value == 1);
        }

        private void UseRepairKitInput(float value)
        {
            // Each usable-item input fires only on a value of exactly 1.
            if (value != 1) return;
            usableRepairKit.UseItem();
        }

        private void UseArmorInput(float value)
        {
            if (value != 1) return;
            usableArmor.UseItem();
        }

        private void UseMedKitInput(float value)
        {
            if (value != 1) return;
            usableMedKit.UseItem();
        }

        /// <summary>
        /// Reacts only to changes in the current ranged weapon's ammo item. It sets the backing
        /// field directly, so the change is not written back to storage.
        /// </summary>
        private void OnChangeItemCount(StorageEventParametrs storageEvent)
        {
            if (currentWeapon is RangeWeaponInfo rangeWeaponInfo && storageEvent.ItemId == rangeWeaponInfo.AmmoType)
            {
                ammoCount = storageEvent.NewValue;
                eventController.RaiseEvent<ChangeAmmoCountEvent>(new InventoryEventParametrs
                {
                    AmmoParametrs = new InventoryEventParametrs.AmmoEventParametrs
                        {CurrentAmmoCount = CartridgeAmmo, TotalAmmoCount = CarriedAmmo}
                });
            }
        }
    }
}
