/*
 * Tracks the player's health, armor and stamina, handles death and automatic respawn, and decides
 * which presenter and pooled body model represent the player. PostResolved does the setup: it
 * pools the model prefabs, creates the event controller, reads stats, spawns a body, picks the
 * first presenter, pauses time and subscribes to scene, inventory, stats and level-up events.
 * Damage enters through Hit, HitMelee and Explode, is scaled by damage reducers, split between
 * armor and HP by CalculateArmorDamageReduce, and applied through ChangeArmor and ChangeHP, which
 * raise events and can call Die. Update then drives the map icon, respawn timing, regeneration and
 * position tracking each frame. Stats recalculation rewrites the maximums, regen rates and the
 * cached StatValue on reducers and stamina costs that later lookups read.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Loading;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.CommonGameUI.UIYouDied;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.MeshCombiner;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Actor;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Each receiver entry point (hit, melee, explosion, collision) compares the incoming IDs with
    /// playerID and does nothing when the event is not aimed at this player.
    /// </summary>
    [Singleton]
    [PostResolveDependency(
        typeof(IInventoryManager),
        typeof(IPoolManager),
        typeof(IRuntimeGeneratorID),
        typeof(IMapManager),
        typeof(ITimeScaleManager),
        typeof(ILoadSceneManager),
        typeof(IExpManager),
        typeof(IGameplayTrackingManager),
        typeof(IStatsManager),
        typeof(ISkinnedMeshCombiner))]
    public class PlayerManager : MonoBehaviour,
        IPlayerManager,
        IBean,
        IEventController<PlayerEvent, PlayerEventParametrs>,
        IHitReceiverManager,
        IDialableManager,
        ICheckID,
        ICollisionEnterManager,
        IExplodableManager,
        IMeleeHitReceiverManager,
        IPostResolved,
        ITimeScaleChanger
    {
        /// <summary>
        /// Fraction of maxHP at or below which the low-health sound plays; with maxHP 100 the sound
        /// starts at 20 HP or less.
        /// </summary>
        private const float lowHealthTresholdPersent = 0.2f;
        /// <summary>
        /// The armor share of damage is divided by this before it is taken from armor, so 30
        /// absorbed damage costs 10 armor.
        /// </summary>
        private const float DamageToArmorReducer = 3;
        /// <summary>
        /// Seconds since the last confirmed stamina action before stamina starts regenerating.
        /// </summary>
        private const float IdleTimeForRestoreStamina = 2.0f;
        /// <summary>
        /// Seconds since the last hit or explosion before HP starts regenerating.
        /// </summary>
        private const float IdleTimeForRestoreHP = 2.0f;
        /// <summary>
        /// Absolute stamina value, not a fraction: dropping below 0.2 stamina makes the player
        /// exhausted.
        /// </summary>
        private const float StaminaForExhausted = 0.2f;
        /// <summary>
        /// Fraction of maxStamina that must be exceeded to leave exhaustion; with maxStamina 100
        /// the player stays exhausted until stamina passes 20.
        /// </summary>
        private const float MinStaminaProcentForEndExhausted = 0.2f;
        /// <summary>
        /// Base values; UpdateStatsValues adds the MaxHP and MaxStamina stat bonuses on top.
        /// </summary>
        private const int DefaultMaxHP = 100;
        private const int DefaultMaxStamina = 100;
        /// <summary>
        /// Base fraction of incoming damage routed to armor; the ArmorPower stat is added to it.
        /// </summary>
        private const float DefaultArmorDamageAbsorb = 0.3f;
        /// <summary>
        /// KickRagdoll only pushes the ragdoll if the last hit happened less than this many seconds
        /// ago.
        /// </summary>
        private const float LastHitLiveTime = 3f;
        private const float RagdollKickForce = 250f;

        /// <summary>
        /// Spawn and respawn point, used at startup, on Resurrect and when a Location scene
        /// finishes loading.
        /// </summary>
        [SerializeField] private Transform testStartedTransform;
        /// <summary>
        /// Seconds after death before Update calls Resurrect.
        /// </summary>
        [SerializeField] private float resurrectTime;
        /// <summary>
        /// Armor cap; unlike HP and stamina it is not adjusted by stats.
        /// </summary>
        [SerializeField] private float maxArmor;
        /// <summary>
        /// GetModelPrefab returns the first entry with a matching type and throws when none
        /// matches, so a Simple entry is needed for spawning.
        /// </summary>
        [SerializeField] private PlayerModel[] models;
        /// <summary>
        /// Every StaminaActionType that gets queried needs an entry here, otherwise
        /// GetStaminaCostForAction throws.
        /// </summary>
        [SerializeField] private StaminaCost[] staminaConfigs;
        [SerializeField] private Avatar animatorAvatar;

        /// <summary>
        /// Both GetProcentDamageReduce overloads use the first matching entry, so order matters
        /// when entries overlap.
        /// </summary>
        [SerializeField] private DamageReducer[] damageReducers;
        [SerializeField] private LayerMask groundedLayerMask;

        [Inject] private InjectroContext context;
        [Inject] private ICurrentActorProcessor actorProcessor;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IInventoryManager inventoryManager;
        [Inject] private IRuntimeGeneratorID generatorID;
        [Inject] private IMapManager mapManager;
        [Inject] private ILoadingView loadingView;
        [Inject] private ITimeScaleManager timeScaleManager;
        [Inject] private IExpManager expManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private IQuestManager questManager;
        [Inject] private ICommonGameUIController commonGameUiController;
        [Inject] private ISoundManager soundManager;
        [Inject] private IStatsManager statsManager;
        [Inject] private IYouDiedView youDiedView;
        [Inject] private ICommonGameView commonGameView;
        [Inject] private ISlotsManager slotsManager;
        [Inject] private IBattlefieldManager battlefieldManager;
        [Inject] private INPCManager npcManager;
        [Inject] private IGameplayTrackingManager gameplayTrackingManager;

        /// <summary>
        /// One parameter object is reused for every level-up effect.
        /// </summary>
        private readonly ParentedVFXParameters levelUpVFXParams = new ParentedVFXParameters();
        /// <summary>
        /// Reused buffer: DressPlayerModel clears it before the slots manager fills it.
        /// </summary>
        private List<ClothesInfo> clothesCache = new List<ClothesInfo>();
        /// <summary>
        /// Sound handles for looping warnings; -1 marks no sound, and checks treat any value of 0
        /// or below as not playing.
        /// </summary>
        private int lowStaminaSoundID = -1;
        private int lowHealthSoundID = -1;

        /// <summary>
        /// Both maximums are recomputed in UpdateStatsValues from defaults plus stat bonuses.
        /// </summary>
        private float maxHP;
        private float maxStamina;

        /// <summary>
        /// Most recent hit (scaled damage, time, position, direction), read by KickRagdoll to aim
        /// its impulse.
        /// </summary>
        private readonly LastHit lastHit = new LastHit();

        /// <summary>
        /// Created in PostResolved; AddListener, RemoveListener and every Change method depend on
        /// it existing.
        /// </summary>
        private EventController<PlayerEvent, PlayerEventParametrs> eventController;
        /// <summary>
        /// Gathered from children including inactive ones; currentPresenter is always taken from
        /// this array.
        /// </summary>
        private IPlayerPresenter[] presenters;
        private IPlayerPresenter currentPresenter;

        private float currentHP;
        private float currentArmor;
        private float currentStamina;
        private float staminaRegen;
        private float hpRegen;

        /// <summary>
        /// While set, IsEnoughStaminaForAction refuses every action regardless of the current
        /// stamina.
        /// </summary>
        private bool isExhausted = false;
        private bool isDead = false;
        private float dieTime;
        /// <summary>
        /// Fraction of incoming damage sent to armor, 0.3 plus the ArmorPower stat.
        /// </summary>
        private float armorProcentDamageAbsorb;
        /// <summary>
        /// Pooled body model shared with the current presenter through Setup; it is swapped
        /// whenever a presenter needs another model type.
        /// </summary>
        private GameObject currentPlayerObject;
        private PlayerModelType currentModelType;
        private PlayerModelHelper currentModelHelper;
        private GameObject currentWeaponModel;
        private int playerID = 0;
        /// <summary>
        /// Timestamps that gate stamina and HP regeneration.
        /// </summary>
        private float lastStaminaActionTime;
        private float lastHitTime;

        /// <summary>
        /// While a freeze flag is set, ChangeHP or ChangeStamina adds zero, so healing and
        /// regeneration are blocked too, but clamping and events still run.
        /// </summary>
        private bool freezeHp = false;
        private bool freezeStamina = false;

        public void PostResolved()
        {
            // Each model prefab is registered with the pool up front, before
            // SpawnPlayerOnTransform or ChangeCurrentPlayerModel request instances.
            foreach (var m in models)
            {
                poolManager.InitPoolingPrefab(m.Prefab);
            }

            eventController = new EventController<PlayerEvent, PlayerEventParametrs>(loadSceneManager);
            // The controller must exist first because UpdateStatsValues raises HP and stamina
            // events; it computes maxHP and maxStamina, which the next two lines then fill.
            UpdateStatsValues(default);

            currentHP = maxHP;
            currentStamina = maxStamina;

            // The player's ID is what the hit, explosion and collision handlers compare incoming
            // IDs against.
            playerID = generatorID.GetUniqueID();
            presenters = GetComponentsInChildren<IPlayerPresenter>(true);
            if (presenters == null || presenters.Length == 0) throw new Exception("Not found any player presenters.");

            // A Simple model is spawned before any presenter is chosen because SetCurrentPresenter
            // reads currentPlayerObject and swaps the model if the presenter needs another type.
            SpawnPlayerOnTransform(testStartedTransform);
            SetCurrentPresenter(presenters[0]);

            // Time stays paused until OnSceneLoad sees a Location scene or Resurrect runs.
            timeScaleManager.Pause(this);

            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad);
            inventoryManager.AddListener<ChangeCurrentWeaponEvent>(OnChangeWeapon);
            // Any cloth change re-dresses the model from the slots manager, so the event
            // parameters are ignored.
            inventoryManager.AddListener<ChangeClothEvent>(_ => DressPlayerModel());
            statsManager.AddListener<StatsRecalculateEvent>(UpdateStatsValues);

            expManager.AddListener<PlayerLevelUpEvent>(OnLevelUp);
            // Registers the map icon at the presenter's transform; Update keeps it current
            // afterwards using actor-processor values.
            mapManager.SetMapIcon(playerID, MapIconType.PlayerIcon,
                currentPresenter.GetTransform().position, currentPresenter.GetTransform().rotation);
            mapManager.SetCenterTarget(playerID);

            DressPlayerModel();
            TrackPlayerPosition();
        }

        /// <summary>
        /// Returns any existing body to the pool and takes a Simple model at the target pose. It
        /// resets currentModelType but does not touch the presenter.
        /// </summary>
        public void SpawnPlayerOnTransform(Transform targetTransform)
        {
            if (currentPlayerObject != null)
            {
                poolManager.ReturnToPool(currentPlayerObject);
            }

            var prefab = GetModelPrefab(PlayerModelType.Simple);
            currentPlayerObject = poolManager.GetFromPool(prefab, targetTransform.position, targetTransform.rotation);
            currentModelHelper = currentPlayerObject.GetComponent<PlayerModelHelper>();
            currentModelType = PlayerModelType.Simple;
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses do not match. Finding a different
        /// presenter switches to it through SetCurrentPresenter, which may swap the body model,
        /// re-dress, re-arm and raise PlayerPresenterChangeEvent. The method throws when no
        /// presenter matches.
        /// </summary>
        public T GetPlayerPresenter<T>() where T : IPlayerPresenter
        {
            if (currentPresenter != null && currentPresenter.GetType() == typeof(T))
            {
                return (T)currentPresenter;
            }

            for (var i = 0; i < presenters.Length; i++)
            {
                var pres = presenters[i];
                if (pres.GetType() != typeof(T)) continue;

                SetCurrentPresenter(pres);
                return (T)pres;
            }

            throw new Exception($"Not found presenter with type {typeof(T)}.");
        }

        public IPlayerPresenter GetCurrentPlayerPresenter()
        {
            return currentPresenter;
        }

        /// <summary>
        /// Reads the pooled body model's transform, not the presenter's transform.
        /// </summary>
        public Vector3 GetPlayerPosition()
        {
            return currentPlayerObject.transform.position;
        }

        /// <summary>
        /// Ignores hits not owned by the player and self-inflicted ones (otherID equals playerID).
        /// For example, 50 damage with a matching reducer whose StatValue is 0.2 becomes 40, which
        /// is then split between armor and HP.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType,
            Vector3 hitPos, Vector3 hitDir)
        {
            if (ownerID != playerID || otherID == playerID)
            {
                return;
            }

            damage *= GetProcentDamageReduce(damageType);
            // The scaled damage is recorded so KickRagdoll can later aim at this hit.
            lastHit.SetHit(damage, Time.time, hitPos, hitDir, damageType);
            CalculateArmorDamageReduce(damage, out var hpDamage, out var armorDamage);
            // Armor is reduced before HP, so a hit that kills still clears the armor first.
            ChangeArmor(-armorDamage);
            ChangeHP(-hpDamage);
            actorProcessor.PlayerHit(damage, damageType, hitPos, hitDir);
            commonGameUiController.EmitUIBlood();
            // Resets the idle delay for HP regeneration.
            lastHitTime = Time.time;
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            // Returns true for any target, position and direction.
            return true;
        }

        /// <summary>
        /// Acts only when the last hit is under 3 seconds old and the ragdoll has rigidbodies. It
        /// stops every rigidbody, finds the one nearest the hit position, and applies a single
        /// impulse of 250 along the normalized hit direction at that position. A hit 1 second old
        /// kicks; a hit 3 seconds old does not.
        /// </summary>
        private void KickRagdoll(ModelHelper helper)
        {
            if (lastHit == null || Time.time - lastHit.Time >= LastHitLiveTime || helper.Rigidbodies.Length == 0)
            {
                return;
            }

            // The nearest-body search is seeded with the first rigidbody; the loop still starts at
            // 0 so that body's velocity is also cleared.
            var closestDistance = Vector3.Distance(lastHit.HitPosition, helper.Rigidbodies[0].position);
            var closestRB = helper.Rigidbodies[0];
            for (var i = 0; i < helper.Rigidbodies.Length; i++)
            {
                var rb = helper.Rigidbodies[i];
                var distance = Vector3.Distance(lastHit.HitPosition, rb.position);
                if (closestDistance > distance)
                {
                    closestRB = rb;
                    closestDistance = distance;
                }

                helper.Rigidbodies[i].velocity = Vector3.zero;
            }


            closestRB.AddForceAtPosition(lastHit.HitDirection.normalized * RagdollKickForce, lastHit.HitPosition,
                ForceMode.Impulse);
        }

        public void HealPlayer(float amount)
        {
            ChangeHP(amount);
        }

        /// <summary>
        /// An action is allowed only when the player is not exhausted and has at least the cost;
        /// for example, a cost of 10 with 15 stamina is allowed, but not while exhausted.
        /// </summary>
        public bool IsEnoughStaminaForAction(StaminaActionType actionType)
        {
            var staminaCost = GetStaminaCostForAction(actionType);
            return !isExhausted && currentStamina >= staminaCost;
        }

        /// <summary>
        /// Deducts the cost without checking it first, with clamping at 0, and restarts the stamina
        /// regen delay.
        /// </summary>
        public void ConfirmStaminaAction(StaminaActionType actionType)
        {
            var staminaCost = GetStaminaCostForAction(actionType);
            ChangeStamina(-staminaCost);
            lastStaminaActionTime = Time.time;
        }

        public float GetPlayerHP()
        {
            return currentHP;
        }

        public float GetPlayerMaxHP()
        {
            return maxHP;
        }

        public float GetPlayerArmor()
        {
            return currentArmor;
        }

        public float GetPlayerMaxArmor()
        {
            return maxArmor;
        }

        public float GetPlayerStamina()
        {
            return currentStamina;
        }

        public float GetPlayerMaxStamina()
        {
            return maxStamina;
        }

        public void AddArmor(float amount)
        {
            ChangeArmor(amount);
        }

        public bool IsAlive()
        {
            return !isDead;
        }

        /// <summary>
        /// Clears all armor, then removes maxHP, which triggers Die through ChangeHP unless HP is
        /// frozen. It then reports a maxHP hit to the actor processor.
        /// </summary>
        public void CallDie()
        {
            ChangeArmor(-maxArmor);
            ChangeHP(-maxHP);
            actorProcessor.PlayerHit(maxHP, DamageType.Simple, Vector3.zero, Vector3.zero);
        }

        /// <summary>
        /// Clearing isDead first stops Update from calling Resurrect again. The method refills HP
        /// and stamina, moves the presenter to the start point, and undoes Die's effects: it
        /// resumes time, swaps back to the game view and unpauses sound. It also resets
        /// battlefields and removes non-quest NPCs.
        /// </summary>
        public void Resurrect()
        {
            isDead = false;
            ChangeHP(maxHP);
            ChangeStamina(maxStamina);
            actorProcessor.PlayerResurrect();
            currentPresenter.GetTransform().position = testStartedTransform.position;
            currentPresenter.GetTransform().rotation = testStartedTransform.rotation;
            timeScaleManager.Resume(this);
            youDiedView.Close();
            commonGameView.Open();
            soundManager.SetPause(false);
            battlefieldManager.ResetAllBattlefields();
            npcManager.RemoveAllNotQuestActorNPC();
        }

        /// <summary>
        /// Only colliders carrying a VehicleSource are forwarded, as an interact event with that
        /// vehicle's ID; all others are ignored.
        /// </summary>
        public void PresenterEnterInTrigger(Collider col)
        {
            var carSource = col.GetComponent<VehicleSource>();

            if (carSource != null)
            {
                actorProcessor.HandleInteractEvent(new VehicleInTriggerEvent { VehicleID = carSource.GetPresenter().ID });
            }
        }

        public void PresenterExitFromTrigger(Collider col)
        {
            var carSource = col.GetComponent<VehicleSource>();

            if (carSource != null)
            {
                actorProcessor.HandleInteractEvent(new VehicleOutTriggerEvent { VehicleID = carSource.GetPresenter().ID });
            }
        }

        /// <summary>
        /// The slots manager fills the shared list through ref, so it is cleared first to avoid
        /// stacking old clothes.
        /// </summary>
        public void DressPlayerModel()
        {
            clothesCache.Clear();
            slotsManager.GetAllEquippedClothes(ref clothesCache);
            currentPresenter.SetClothes(clothesCache);
        }

        /// <summary>
        /// With no current weapon the existing weapon model stays in place. Otherwise the old model
        /// goes back to the pool and a fresh instance is handed to the current presenter.
        /// </summary>
        public void SetWeaponModel()
        {
            var currentWeapon = inventoryManager.GetCurrentWeapon();
            if (currentWeapon == null)
            {
                return;
            }

            if (currentWeaponModel != null)
            {
                poolManager.ReturnToPool(currentWeaponModel);
            }

            currentWeaponModel = poolManager.GetFromPool(currentWeapon.GameplayModelPrefab);
            currentPresenter.SetWeaponModel(currentWeaponModel);
        }

        /// <summary>
        /// Listeners default to the Scene context.
        /// </summary>
        public void AddListener<TA>(Action<PlayerEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : PlayerEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<PlayerEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : PlayerEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        public bool IsContainsID(int id)
        {
            return id == playerID;
        }

        /// <summary>
        /// Follows the same armor and HP path as Hit but skips damage-reducer scaling, and reports
        /// a zero direction to the actor processor.
        /// </summary>
        public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection,
            DamageType damageType)
        {
            if (ownerID == playerID && otherID != playerID)
            {
                lastHit.SetHit(damage, Time.time, hitPosition, hitDirection, damageType);
                CalculateArmorDamageReduce(damage, out float hpDamage, out float armorDamage);
                ChangeArmor(-armorDamage);
                ChangeHP(-hpDamage);
                commonGameUiController.EmitUIBlood();
                actorProcessor.PlayerHit(damage, damageType, hitPosition, Vector3.zero);
                lastHitTime = Time.time;
            }
        }

        /// <summary>
        /// The actor processor is told before damage is applied. Damage is scaled by the reducer
        /// whose Stat is ExplosionDefence rather than by damage type. lastHit is not updated, so an
        /// explosion alone does not aim KickRagdoll.
        /// </summary>
        public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            if (id != playerID)
            {
                return;
            }

            actorProcessor.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
            damage *= GetProcentDamageReduce(StatTypes.ExplosionDefence);
            CalculateArmorDamageReduce(damage, out float hpDamage, out float armorDamage);
            ChangeArmor(-armorDamage);
            ChangeHP(-hpDamage);
            lastHitTime = Time.time;
        }

        /// <summary>
        /// Forwards only collisions owned by the player whose other side is a different ID.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            if (ownerID != playerID || ownerID == otherID)
            {
                return;
            }

            actorProcessor.PlayerEnterInCollision(ownerID, otherID, collision);
        }

        public int GetPlayerID()
        {
            return playerID;
        }

        public bool IsCarIDPlayer(int ID)
        {
            return actorProcessor.IsCarIDPlayer(ID);
        }

        public void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector)
        {
            // Does nothing unless the current actor has a vehicle.
            if (actorProcessor.IsCurrentActorHasVehicle(out IPlayerActorWithVehicle playerWithVehicle))
            {
                playerWithVehicle.SetCarRemovableInactiveSector(idCar, removableInactiveSector);
            }
        }

        public bool IsPlayerCarDrive()
        {
            return actorProcessor.IsPlayerCarDrive();
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            return actorProcessor.TeleportPlayer(pos, rot);
        }

        public void FreezeHp(bool isFreeze)
        {
            freezeHp = isFreeze;
        }

        public void FreezeStamina(bool isFreeze)
        {
            freezeStamina = isFreeze;
        }

        public LayerMask GetGroundedLayerMask()
        {
            return groundedLayerMask;
        }

        /// <summary>
        /// Runs once per frame: map icon, respawn check, stamina regen, HP regen, then position
        /// tracking.
        /// </summary>
        private void Update()
        {
            mapManager.SetMapIcon(playerID, MapIconType.PlayerIcon, actorProcessor.GetPositionForMap(), actorProcessor.GetRotationForMap());
            // With resurrectTime 5 and a death at 10 seconds, Resurrect runs on the first frame
            // after 15 seconds.
            if (isDead && Time.time - dieTime > resurrectTime)
            {
                Resurrect();
            }

            // Regeneration is not gated on death; ChangeHP will not call Die again while isDead is
            // set.
            ProcessStaminaRegen();
            ProcessHPRegen();
            TrackPlayerPosition();
        }

        /// <summary>
        /// Example with absorb 0.3 and 60 damage: 18 goes to armor, 42 to HP, and armor loses 18 /
        /// 3 = 6. With only 2 armor left, the 4-point overflow returns to HP as 4 × 3 = 12 (54
        /// total). armorDamage stays 6, and ChangeArmor's clamp stops armor at 0. With zero armor,
        /// all damage goes to HP.
        /// </summary>
        private void CalculateArmorDamageReduce(float damage, out float hpDamage, out float armorDamage)
        {
            if (currentArmor == 0)
            {
                armorDamage = 0;
                hpDamage = damage;
                return;
            }

            float damageToArmor = damage * armorProcentDamageAbsorb;
            hpDamage = damage - damageToArmor;
            armorDamage = damageToArmor / DamageToArmorReducer;
            float diff = armorDamage - currentArmor;
            if (diff > 0)
            {
                hpDamage += diff * DamageToArmorReducer;
            }
        }

        /// <summary>
        /// The value is clamped to 0..maxArmor, and the event is raised on every call even when the
        /// value did not change.
        /// </summary>
        private void ChangeArmor(float amount)
        {
            currentArmor += amount;
            currentArmor = Mathf.Clamp(currentArmor, 0, maxArmor);
            eventController.RaiseEvent<PlayerArmorChangeEvent>(new PlayerEventParametrs
            {
                ArmorParametrs = new PlayerEventParametrs.ArmorEventParametrs
                {
                    CurrentArmor = currentArmor
                }
            });
        }

        /// <summary>
        /// After the freeze check and clamping, the low-health loop starts once HP reaches 20% of
        /// max or less and stops as soon as HP rises above it; with maxHP 150 the line is 30. Die
        /// is called only on the first drop to 0 while alive.
        /// </summary>
        private void ChangeHP(float amount)
        {
            currentHP += freezeHp ? 0 : amount;
            currentHP = Mathf.Clamp(currentHP, 0, maxHP);

            if (lowHealthSoundID <= 0 && currentHP <= maxHP * lowHealthTresholdPersent)
            {
                lowHealthSoundID = soundManager.Play("Player/HealthLow");
            }

            if (lowHealthSoundID > 0 && currentHP > maxHP * lowHealthTresholdPersent)
            {
                soundManager.Stop(lowHealthSoundID);
                lowHealthSoundID = -1;
            }

            eventController.RaiseEvent<PlayerHPChangeEvent>(new PlayerEventParametrs
            {
                HPParametrs = new PlayerEventParametrs.HPEventParametrs
                {
                    CurrentHP = currentHP,
                    MaxHP = maxHP
                }
            });

            if (currentHP <= 0 && !isDead)
            {
                Die();
            }
        }

        /// <summary>
        /// Exhaustion begins below 0.2 absolute stamina and ends only above 20% of maxStamina. With
        /// a max of 100, draining to 0 exhausts the player, and regeneration must pass 20 before
        /// actions are allowed again. The low-stamina sound follows the same two thresholds.
        /// </summary>
        private void ChangeStamina(float amount)
        {
            currentStamina += freezeStamina ? 0 : amount;
            currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);

            if (currentStamina < StaminaForExhausted)
            {
                if (lowStaminaSoundID <= 0)
                {
                    lowStaminaSoundID = soundManager.Play("Player/StaminaLow");
                }

                isExhausted = true;
            }

            if (isExhausted && currentStamina > maxStamina * MinStaminaProcentForEndExhausted)
            {
                soundManager.Stop(lowStaminaSoundID);
                lowStaminaSoundID = -1;
                isExhausted = false;
            }

            eventController.RaiseEvent<PlayerStaminaChangeEvent>(new PlayerEventParametrs
            {
                StaminaParametrs = new PlayerEventParametrs.StaminaEventParametrs
                {
                    CurrentStamina = currentStamina,
                    CurrentMaxStamina = maxStamina,
                    IsExhausted = isExhausted
                }
            });
        }

        /// <summary>
        /// Stops both warning loops, records dieTime for Update's respawn timer, clears armor,
        /// swaps the game view for the death view, pauses sound and reduces time scale.
        /// PlayerDieEvent is raised with default parameters. The stored sound IDs are not reset
        /// here; the refill in Resurrect stops and clears the low-health one.
        /// </summary>
        private void Die()
        {   
            soundManager.Stop(lowHealthSoundID);
            soundManager.Stop(lowStaminaSoundID);
            soundManager.Play("Player/Death");
            isDead = true;
            dieTime = Time.time;
            actorProcessor.PlayerDie();
            ChangeArmor(-maxArmor);
            questManager.PlayerWasDie();
            commonGameView.Close();
            youDiedView.Open();
            soundManager.SetPause(true);
            timeScaleManager.ReduceTimeScale(this);
            eventController.RaiseEvent<PlayerDieEvent>(default);
        }

        /// <summary>
        /// The old presenter is de-initialized first. The body model is swapped only when the new
        /// presenter uses another model type. currentPresenter must be assigned before
        /// DressPlayerModel and SetWeaponModel because both use it. A Ragdoll model is kicked from
        /// the last recent hit.
        /// </summary>
        private void SetCurrentPresenter(IPlayerPresenter newPlayerPresenter)
        {
            if (currentPresenter != null)
            {
                currentPresenter.DeInit();
            }

            if (newPlayerPresenter.UsedModelType() != currentModelType)
            {
                currentModelType = newPlayerPresenter.UsedModelType();
                var prefab = GetModelPrefab(currentModelType);
                ChangeCurrentPlayerModel(prefab);
            }

            newPlayerPresenter.Setup(playerID, context, currentPlayerObject, animatorAvatar);
            currentPresenter = newPlayerPresenter;
            DressPlayerModel();
            SetWeaponModel();

            if (currentModelType == PlayerModelType.Ragdoll)
            {
                KickRagdoll(currentModelHelper);
            }

            eventController.RaiseEvent<PlayerPresenterChangeEvent>(new PlayerEventParametrs
            {
                PresenterParametrs = new PlayerEventParametrs.PresenterEventParametrs
                {
                    NewPresenter = currentPresenter
                }
            });
        }

        /// <summary>
        /// The new instance is posed while inactive by copying the old model's transforms, then
        /// activated. The old model's rigidbodies are stopped before it returns to the pool, so it
        /// does not keep its motion when reused.
        /// </summary>
        private void ChangeCurrentPlayerModel(GameObject newModelPrefab)
        {
            var reuseObj = poolManager.GetFromPool(newModelPrefab, currentPlayerObject.transform.position,
                currentPlayerObject.transform.rotation);
            var reuseObjHelper = reuseObj.GetComponent<PlayerModelHelper>();

            reuseObjHelper.gameObject.SetActive(false);
            ModelUtils.CopyModelTransforms(currentModelHelper, reuseObjHelper);
            reuseObjHelper.gameObject.SetActive(true);

            for (var i = 0; i < currentModelHelper.Rigidbodies.Length; i++)
            {
                var rb = currentModelHelper.Rigidbodies[i];
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

            poolManager.ReturnToPool(currentPlayerObject);
            
            currentModelHelper = reuseObjHelper;
            currentPlayerObject = reuseObj;
        }

        /// <summary>
        /// Returns the prefab of the first entry with a matching type; throws when none matches.
        /// </summary>
        private GameObject GetModelPrefab(PlayerModelType type)
        {
            for (var i = 0; i < models.Length; i++)
            {
                var model = models[i];
                if (model.Type == type)
                {
                    return model.Prefab;
                }
            }

            throw new Exception($"Can't found player model for type '{type}'.");
        }

        /// <summary>
        /// Only Location scenes move the presenter to the start point, close the loading view and
        /// resume the pause set in PostResolved.
        /// </summary>
        private void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer.SceneType == SceneType.Location)
            {
                currentPresenter.GetTransform().position = testStartedTransform.position;
                currentPresenter.GetTransform().rotation = testStartedTransform.rotation;
                loadingView.Close();
                timeScaleManager.Resume(this);
            }
        }

        /// <summary>
        /// A MaxHP stat of 50 gives maxHP 150; current values are clamped down when the maximum
        /// shrinks but never raised. Regen rates are per second because they are later multiplied
        /// by deltaTime.
        /// </summary>
        private void UpdateStatsValues(StatsRecalculateEventParametrs statsEvent)
        {
            maxHP = DefaultMaxHP + statsManager.GetStatValue(StatTypes.MaxHP);
            currentHP = Mathf.Clamp(currentHP, 0, maxHP);
            eventController.RaiseEvent<PlayerHPChangeEvent>(new PlayerEventParametrs
            {
                HPParametrs = new PlayerEventParametrs.HPEventParametrs
                {
                    CurrentHP = currentHP,
                    MaxHP = maxHP
                }
            });

            maxStamina = DefaultMaxStamina + statsManager.GetStatValue(StatTypes.MaxStamina);
            currentStamina = Mathf.Clamp(currentStamina, 0, maxStamina);

            eventController.RaiseEvent<PlayerStaminaChangeEvent>(new PlayerEventParametrs
            {
                StaminaParametrs = new PlayerEventParametrs.StaminaEventParametrs
                {
                    CurrentStamina = currentStamina,
                    CurrentMaxStamina = maxStamina,
                }
            });
            staminaRegen = statsManager.GetStatValue(StatTypes.StaminaRegen);
            hpRegen = statsManager.GetStatValue(StatTypes.HPRegen);

            armorProcentDamageAbsorb = DefaultArmorDamageAbsorb + statsManager.GetStatValue(StatTypes.ArmorPower);

            var reducers = damageReducers;
            for (var i = 0; i < reducers.Length; i++)
            {
                var reducer = reducers[i];
                // Entries with an empty or None stat keep their StatValue, which starts at 0, so
                // they reduce nothing and change no cost.
                if (reducer.Stat != string.Empty && reducer.Stat != StatTypes.None)
                {
                    reducer.StatValue = statsManager.GetStatValue(reducer.Stat);
                }
            }

            var costs = staminaConfigs;
            for (var i = 0; i < costs.Length; i++)
            {
                var cost = costs[i];
                if (cost.Stat != string.Empty && cost.Stat != StatTypes.None)
                {
                    cost.StatValue = statsManager.GetStatValue(cost.Stat);
                }
            }
        }

        /// <summary>
        /// The old weapon model goes back to the pool before the new weapon is checked, and a null
        /// weapon throws. The muzzle event is raised after the new model is attached, so it carries
        /// the new muzzle transform.
        /// </summary>
        private void OnChangeWeapon(InventoryEventParametrs inventoryEvent)
        {
            if (currentWeaponModel != null)
            {
                poolManager.ReturnToPool(currentWeaponModel);
            }

            var newWeapon = inventoryEvent.WeaponParametrs.NewCurrentWeapon;
            if (newWeapon == null)
            {
                throw new Exception("Not valid weapon");
            }

            currentWeaponModel = poolManager.GetFromPool(newWeapon.GameplayModelPrefab);
            currentPresenter.SetWeaponModel(currentWeaponModel);
            eventController.RaiseEvent<PlayerChangeWeaponModelEvent>(new PlayerEventParametrs
            {
                MuzzleParametrs = new PlayerEventParametrs.MuzzleEventParametrs
                {
                    NewMuzzle = currentPresenter.GetMuzzleTransform()
                }
            });
        }

        private void OnLevelUp(PlayerEventParametrs levelUpEvent)
        {
            // Fetching the ComplexPlayerPresenter makes it the current presenter if it is not
            // already, with all of SetCurrentPresenter's side effects.
            levelUpVFXParams.Set("LevelUp/Player", this.GetPlayerPresenter<ComplexPlayerPresenter>().GetTransform());
            vfxManager.PlayEffect(levelUpVFXParams);

            // Healing by maxHP refills HP completely through ChangeHP's clamp, unless HP is
            // frozen.
            HealPlayer(GetPlayerMaxHP());
        }

        /// <summary>
        /// Regenerates only when stamina is not full, at least 2 seconds have passed since the last
        /// confirmed action, and the actor processor allows it. A regen of 10 at deltaTime 0.02
        /// adds 0.2 per frame.
        /// </summary>
        private void ProcessStaminaRegen()
        {
            if (currentStamina != maxStamina && Time.time - lastStaminaActionTime > IdleTimeForRestoreStamina &&
                actorProcessor.CurrentActorCanRegenStamina())
            {
                ChangeStamina(staminaRegen * Time.deltaTime);
            }
        }

        private void TrackPlayerPosition()
        {
            gameplayTrackingManager.PlayerPosition(GetPlayerPosition());
        }

        /// <summary>
        /// The delay counts from the last Hit, HitMelee or Explode; CallDie does not set
        /// lastHitTime.
        /// </summary>
        private void ProcessHPRegen()
        {
            if (currentHP != maxHP && Time.time - lastHitTime > IdleTimeForRestoreHP)
            {
                ChangeHP(hpRegen * Time.deltaTime);
            }
        }

        /// <summary>
        /// A Cost of 20 with StatValue -5 costs 15; a StatValue of -30 is clamped to a cost of 0.
        /// The method throws when no config exists for the action.
        /// </summary>
        private float GetStaminaCostForAction(StaminaActionType actionType)
        {
            for (int i = 0; i < staminaConfigs.Length; i++)
            {
                var config = staminaConfigs[i];
                if (config.ActionType == actionType)
                {
                    return Mathf.Max(0, config.Cost + config.StatValue);
                }
            }

            throw new Exception($"Not found stamina config for action '{actionType}'");
        }

        /// <summary>
        /// A matching entry with StatValue 0.25 returns a multiplier of 0.75; with no match, damage
        /// is left unchanged (1).
        /// </summary>
        private float GetProcentDamageReduce(string stat)
        {
            var reducers = damageReducers;
            for (var i = 0; i < reducers.Length; i++)
            {
                var reduce = reducers[i];
                if (reduce.Stat == stat)
                {
                    return 1 - reduce.StatValue;
                }
            }

            return 1;
        }

        /// <summary>
        /// Uses the first reducer whose DamageTypes list contains the type, scanning reducers in
        /// array order.
        /// </summary>
        private float GetProcentDamageReduce(DamageType damageType)
        {
            var reducers = damageReducers;
            for (var i = 0; i < reducers.Length; i++)
            {
                var reducer = reducers[i];
                var damageTypes = reducer.DamageTypes;
                for (var j = 0; j < damageTypes.Length; j++)
                {
                    if (damageTypes[j] == damageType)
                    {
                        return 1 - reducer.StatValue;
                    }
                }
            }

            return 1;
        }

        [Serializable]
        private class PlayerModel
        {
            public PlayerModelType Type;
            public GameObject Prefab;
        }

        /// <summary>
        /// Cost is configured in the inspector. StatValue is a property filled at runtime by
        /// UpdateStatsValues and added to Cost.
        /// </summary>
        [Serializable]
        private class StaminaCost
        {
            public StaminaActionType ActionType;
            public float Cost;
            public float StatValue { get; set; }

            [SelectiveString("StatType")] public string Stat;
        }

        /// <summary>
        /// StatValue is the fraction removed from matching damage and is refreshed from Stat on
        /// each stats recalculation.
        /// </summary>
        [Serializable]
        private class DamageReducer
        {
            public float StatValue { get; set; }

            [SelectiveString("StatType")] public string Stat;

            public DamageType[] DamageTypes;
        }
    }
}
