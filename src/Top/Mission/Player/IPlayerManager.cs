/*
 * Player manager contract that combines IBean, a PlayerEvent controller and the hit, dialing, ID,
 * collision, explosion and melee receiver interfaces. It spawns the player on a transform, hands
 * out presenters by type or the current one, reports and changes health, armor and stamina, and
 * handles death, resurrection, triggers, dressing and weapons. IsCarIDPlayer, IsPlayerCarDrive,
 * TeleportPlayer and SetCarRemovableInactiveSector have the same signatures as members of
 * IPlayerActor or IPlayerActorWithVehicle.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using UnityEngine;
using UnityEngine.AI;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;

namespace Brarorix.Top.Mission.Player
{
    public interface IPlayerManager : IBean, IEventController<PlayerEvent, PlayerEventParametrs>, IHitReceiverManager, IDialableManager,
                                      ICheckID, ICollisionEnterManager, IExplodableManager, IMeleeHitReceiverManager
    {
        void SpawnPlayerOnTransform(Transform targetTransform);
        /// <summary>
        /// Generic getter constrained to IPlayerPresenter, so the caller names the presenter type
        /// it expects.
        /// </summary>
        T GetPlayerPresenter<T>() where T : IPlayerPresenter;
        IPlayerPresenter GetCurrentPlayerPresenter();
        Vector3 GetPlayerPosition();
        void HealPlayer(float amount);
        /// <summary>
        /// Both take the same StaminaActionType: one answers a query, the other confirms the
        /// action.
        /// </summary>
        bool IsEnoughStaminaForAction(StaminaActionType actionType);
        void ConfirmStaminaAction(StaminaActionType actionType);
        float GetPlayerHP();
        float GetPlayerMaxHP();
        float GetPlayerArmor();
        float GetPlayerMaxArmor();
        float GetPlayerStamina();
        float GetPlayerMaxStamina();
        void AddArmor(float amount);
        bool IsAlive();
        void CallDie();
        void Resurrect();
        /// <summary>
        /// Enter and exit are separate calls, each taking the Collider involved.
        /// </summary>
        void PresenterEnterInTrigger(Collider col);
        void PresenterExitFromTrigger(Collider col);
        void DressPlayerModel();

        void SetWeaponModel();
        int GetPlayerID();
        bool IsCarIDPlayer(int ID);
        void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector);
        bool IsPlayerCarDrive();
        bool TeleportPlayer(Vector3 pos, Quaternion rot);

        /// <summary>
        /// Each freeze setter takes a bool, so the same call both sets and clears it.
        /// </summary>
        void FreezeHp(bool isFreeze);
        void FreezeStamina(bool isFreeze);
        LayerMask GetGroundedLayerMask();
    }
}
