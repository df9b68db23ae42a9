/*
 * Spawns pickups from database entries into pooled objects, tracks them as containers, and each
 * frame checks how far the player is from each one. A pickup closer than pickThreshold is
 * collected: it is hidden, a sound and the callback fire, and its ammo, currency, weapon or quest
 * amount goes to storage or the quest manager with an on-screen message. Collected pickups with a
 * positive respawn time come back later, and the rest are returned to the pool. After resolution
 * it listens for scene loads and spawns respawning pickups from the scene's spawner helper.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Pickups.Database;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;
using AmmoInfo = Brarorix.Top.Common.Weapon.AmmoInfo;

namespace Brarorix.Top.Mission.Pickups
{
    [Singleton][PostResolveDependency(typeof(ILoadSceneManager), typeof(IDatabaseManager), typeof(IStorageManager))]
    public class PickupManager : MonoBehaviour, IPickupManager, IPostResolved, ICheckID
    {
        [Inject] private ILoadSceneManager     loadSceneManager;
        [Inject] private IDatabaseManager      databaseManager;
        [Inject] private IRuntimeGeneratorID   runtimeGeneratorID;
        [Inject] private IPoolManager          poolManager;
        [Inject] private IPlayerManager        playerManager;
        [Inject] private IStorageManager       storageManager;
        [Inject] private ISoundManager         soundManager;
        [Inject] private ICommonGameUIController commonGameUIController;
        [Inject] private ILocalizationManager  localizationManager;
        [Inject] private IQuestManager         questManager;

        /// <summary>
        /// Collect distance in world units, compared with a strict less-than against the
        /// player-to-pickup distance each frame.
        /// </summary>
        [SerializeField][Range(0.1f, 5)]   private float      pickThreshold = .5f;
        /// <summary>
        /// Beyond this distance an uncollected pickup is hidden, or removed if it was created with
        /// destroyIfOutVisibleRange.
        /// </summary>
        [SerializeField][Range(0,    1000)] private float      pickupVisibleRange = 100;
        
        /// <summary>
        /// Every live pickup; entries leave only through RemovePickup, which also returns their
        /// object to the pool.
        /// </summary>
        private List<PickupContainer> pickupContainers = new List<PickupContainer>(100);
        /// <summary>
        /// Stays null until a scene's helper is found; while it is set, later scene loads spawn no
        /// static pickups.
        /// </summary>
        private PickupSpawner[] pickupSpawners;

        /// <summary>
        /// Passes a respawn time of -1, so once collected the next Update removes the pickup
        /// instead of respawning it; the returned runtime ID is the handle for RemovePickup.
        /// </summary>
        public int CreatePickupNonConsumable(string pickupName, int amount, Vector3 pos, Quaternion rot, bool destroyIfOutVisibleRange = true, Action<Database.PickupInfo> pickupCallback = null)
        {
            return CreatePickup(pickupName, amount, pos, rot, -1, destroyIfOutVisibleRange, pickupCallback);
        }

        /// <summary>
        /// A respawnTime of zero or less behaves like a non-consumable pickup, which is removed
        /// after its first collection.
        /// </summary>
        public int CreatePickupConsumable(string pickupName, int amount, Vector3 pos, Quaternion rot, float respawnTime, bool destroyIfOutVisibleRange, Action<Database.PickupInfo> pickupCallback = null)
        {
            return CreatePickup(pickupName, amount, pos, rot, respawnTime, destroyIfOutVisibleRange, pickupCallback);
        }

        /// <summary>
        /// Linear scan by ID; returns false when no container has it, otherwise the result of
        /// removing that container.
        /// </summary>
        public bool RemovePickup(int id)
        {
            for (int i = 0; i < pickupContainers.Count; i++)
            {
                var pickupContainer = pickupContainers[i];
                if (pickupContainer.id == id)
                {
                    return RemovePickup(pickupContainer);
                }
            }

            return false;
        }

        /// <summary>
        /// Scans live pickups only, so an ID stops being reported as soon as its pickup is removed.
        /// </summary>
        public bool IsContainsID(int id)
        {
            for (int i = 0; i < pickupContainers.Count; i++)
            {
                if (pickupContainers[i].id == id)
                    return true;
            }

            return false;
        }

        public void PostResolved()
        {
            // Starts with an empty pickup list and no cached spawners before subscribing to global
            // scene-load events.
            pickupContainers.Clear();
            pickupSpawners = null;
            loadSceneManager.AddListener<LoadSceneEvent>(LoadStaticPickupFromHelper, Top.Common.EventController.EventContextType.Global);
        }

        void Update()
        {
            float delta = Time.deltaTime;
            // Iterates backwards because RemovePickup can drop the current entry, which would
            // otherwise shift the next entry into index i and skip it.
            for (int i = pickupContainers.Count - 1; i >= 0; i--)
            {
                var pickupContainer = pickupContainers[i];
                // Containers without an object are skipped, because RemovePickup clears the
                // reference before it removes the entry.
                if (pickupContainer.PickupObjectInstance != null)
                {
                    var playerPos = playerManager.GetPlayerPosition();
                    var pickupPos = pickupContainer.PickupObjectInstance.transform.position;
                    
                    var distanceToPickup = Vector3.Distance(playerPos, pickupPos);
                    // Collection is checked before visibility, and the break ends the loop, so at
                    // most one pickup is collected per frame and entries at lower indexes wait for
                    // the next frame.
                    if (distanceToPickup < pickThreshold && !pickupContainer.IsPickuped)
                    {
                        PickUp(pickupContainer);
                        break;
                    }

                    if (!pickupContainer.IsPickuped)
                    {
                        if (distanceToPickup < pickupVisibleRange)
                        {
                            SetActivePickup(pickupContainer, true);
                            pickupContainer.PickupObjectInstance.UpdateProcess(delta);
                        }
                        else
                        {
                            // Static scene pickups pass false here, so they are only hidden and
                            // come back when the player returns within range.
                            if (pickupContainer.DestroyIfOutVisible)
                            {
                                RemovePickup(pickupContainer);
                            }
                            else
                            {
                                SetActivePickup(pickupContainer, false);
                            }
                        }
                    }
                    else if(pickupContainer.RespawnTime > 0)
                    {
                        // Example: picked up at Time.time 12 with RespawnTime 30, the flag clears
                        // once Time.time passes 42; the object stays inactive until the next
                        // frame's in-range branch turns it back on.
                        var respawnTime = pickupContainer.PickupTime + pickupContainer.RespawnTime;
                        if (Time.time > respawnTime)
                        {
                            pickupContainer.IsPickuped = false;
                        }
                    }
                    else
                    {
                        // The pickup was collected and has no positive respawn time, so its object
                        // returns to the pool and its entry leaves the list.
                        RemovePickup(pickupContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the object and records PickupTime before any reward is given; the callback
        /// receives the database entry before storage changes.
        /// </summary>
        void PickUp(PickupContainer pickupContainer)
        {
            SetActivePickup(pickupContainer, false);
            pickupContainer.IsPickuped = true;
            pickupContainer.PickupTime = Time.time;
            soundManager.Play(pickupContainer.info.SoundType, pickupContainer.PickupObjectInstance.transform.position);
            pickupContainer.OnPickupCallback?.Invoke(pickupContainer.info);

            // Ammo adds Amount to the storage count of the named ammo and shows the ammo's
            // translated title with its icon.
            if (pickupContainer.info is AmmoPickup)
            {
                var ap = pickupContainer.info as AmmoPickup;
                storageManager.ChangeItemCount(ap.AmmoName, pickupContainer.Amount);
                
                var ammoInfo = databaseManager.GetInfo<AmmoInfo>(ap.AmmoName);
                var title = localizationManager.Translate(ammoInfo.TitleKey);
                commonGameUIController.CreateInGameMessage(title, MessageType.Ammo, ammoInfo.Icon);
                return;
            }
            if (pickupContainer.info is CurrencyPickup)
            {
                var cp = pickupContainer.info as CurrencyPickup;
                storageManager.ChangeItemCount(cp.CurrencyName, pickupContainer.Amount);
                
                var currInfo = databaseManager.GetInfo<Top.Common.Items.CurrencyInfo>(cp.CurrencyName);
                // Currency messages show the raw amount instead of a translated title.
                commonGameUIController.CreateInGameMessage(pickupContainer.Amount.ToString(), MessageType.Money, currInfo.Icon);
                return;
            }

            if (pickupContainer.info is WeaponPickup)
            {
                var wp = pickupContainer.info as WeaponPickup;
                // A weapon pickup always adds one weapon to storage, whatever the container's
                // Amount is.
                storageManager.ChangeItemCount(wp.WeaponName, 1);

                var weaponInfo = databaseManager.GetInfo<Top.Common.Weapon.WeaponInfo>(wp.WeaponName);
                var title = localizationManager.Translate(weaponInfo.TitleKey);
                commonGameUIController.CreateInGameMessage(title, MessageType.Weapon, weaponInfo.Icon);
            }

            if (pickupContainer.info is QuestPickup)
            {
                var quitem = pickupContainer.info as QuestPickup;
                var title = localizationManager.Translate(quitem.TitleKey);
                
                // Quest items go to the quest manager by name with the full Amount instead of into
                // storage.
                questManager.PickUpQuestItemAction(quitem.GetName(), pickupContainer.Amount);
                commonGameUIController.CreateInGameMessage(title, MessageType.QuestItem, quitem.Icon);
            }
        }

        void SetActivePickup(PickupContainer pickupContainer, bool activeInHierarchy)
        {
            // SetActive runs only when the state actually changes, so the repeated per-frame calls
            // from Update do nothing when it already matches.
            if (pickupContainer.PickupObjectInstance.gameObject.activeInHierarchy != activeInHierarchy)
                pickupContainer.PickupObjectInstance.gameObject.SetActive(activeInHierarchy);
        }
        
        bool RemovePickup(PickupContainer pickupContainer)
        {
            // The object reference is cleared before the entry is removed, so Update's local copy
            // of the container no longer points at the pooled object.
            if (pickupContainer.PickupObjectInstance != null)
            {
                poolManager.ReturnToPool(pickupContainer.PickupObjectInstance.gameObject);
                pickupContainer.PickupObjectInstance = null;
            }

            // Returns false when the container has already been removed.
            return pickupContainers.Remove(pickupContainer);
        }

        int CreatePickup(string pickupName, int amount, Vector3 pos, Quaternion rot, float respawnTime, bool destroyIfOutVisibleRange, Action<Database.PickupInfo> pickupCallback)
        {
            // The ID comes from the runtime generator and is returned to the caller as the handle
            // for RemovePickup.
            var id = runtimeGeneratorID.GetUniqueID();
            var pickupInfo = databaseManager.GetInfo<Database.PickupInfo>(pickupName);
            
            // The pooled model prefab must carry a PickupObject component, because Update later
            // uses its transform and per-frame step.
            var pickupObject = poolManager.GetFromPool(pickupInfo.ModelPrefab).GetComponent<PickupObject>();
            pickupObject.transform.SetPositionAndRotation(pos, rot);
            
            // New containers start uncollected with PickupTime 0; Update's first range check sets
            // the object's active state.
            PickupContainer pickupContainer = new PickupContainer()
            {
                id = id,
                Amount = amount,
                info = pickupInfo,
                RespawnTime = respawnTime,
                PickupObjectInstance = pickupObject,
                DestroyIfOutVisible = destroyIfOutVisibleRange,
                OnPickupCallback = pickupCallback
            };
            pickupContainers.Add(pickupContainer);

            return id;
        }

        void LoadStaticPickupFromHelper(SceneEventParametrs obj)
        {
            // Runs on every global scene load but spawns static pickups only once, because the
            // cache stays set after the first helper is found.
            if (pickupSpawners != null)
                return;
            
            // With no helper in the scene the cache stays null, so the next scene load tries
            // again.
            if (!GetSpawnersFromHelper())
                return;

            for (int i = 0; i < pickupSpawners.Length; i++)
            {
                var spawner = pickupSpawners[i];
                var pos = spawner.transform.position;
                var rot = spawner.transform.rotation;
                var respawnTime = spawner.RespawnTime;
                var amount = spawner.Amount;
                
                // Static pickups respawn after the spawner's RespawnTime and are only hidden,
                // never destroyed, when the player is far away.
                CreatePickupConsumable(spawner.PickupName, amount, pos, rot, respawnTime, false);
            }
        }

        bool GetSpawnersFromHelper()
        {
            // Uses the first helper Unity finds and caches its spawner array as it is.
            var h = FindObjectOfType<PickupSpawnerHelper>();
            if (h != null)
            {
                pickupSpawners = h.PickupSpawners;
                return true;
            }
            return false;
        }

    }
}
