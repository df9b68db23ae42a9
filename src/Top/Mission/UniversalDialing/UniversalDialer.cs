/*
 * Routes calls to whichever injected manager owns a runtime ID. Dial scans the injected managers
 * in order and returns the first one that both implements the requested interface and claims the
 * ID. When none matches, it returns a shared do-nothing object that implements the manager
 * interfaces listed on it, so callers need no null check.
 */
namespace Brarorix.Top.Mission.UniversalDialing {
    using AerostatAttacher;
    using Battlefield;
    using CollisionEnter;
    using Common;
    using Injectro.Core;
    using Explosion;
    using HitReceiver;
    using MeleeHitReceiver;
    using RuntimeID;
    using TriggerEnter;
    using UnityEngine;

    [Injectro.Core.Singleton]
    public class UniversalDialer : MonoBehaviour, IUniversalDialer, IBean {
        
        [Inject]
        private IDialableManager[] managerList;
        
        /// <summary>
        /// One static instance serves every dialer, which works because the wrapper has no fields.
        /// </summary>
        private static readonly IDialableManager dialable = new DialerNullWrapper();

        /// <summary>
        /// Its methods ignore their arguments, and its queries return false, so an unknown ID reads
        /// as not owned and not alive.
        /// </summary>
        private class DialerNullWrapper : ICollisionEnterManager, ITriggerEnterManager, IHitReceiverManager, IExplodableManager, IAerostatAttacherManager, IMeleeHitReceiverManager, IBattlefieldReact {
            public bool IsContainsID(int id) {
                return false;
            }


            public void IDInBattlefield(int objID, int bfID, bool idIsMemberBf, Vector3 bfCenter, float bfRadius) {
            }

            public void Explode(int id, Vector3 explosionDirection, float damage, DamageType damageType, float force, ForceMode applyForceMode) {
            }

            public void TriggerEnter() {
            }

            public void CollisionEnter(int ownerID, int otherID, Collision collision) {
            }

            public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir) {
            }

            public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir) {
                return false;
            }

            public void HitMelee(int ownerID, int otherID, float damage, Vector3 hitPosition, Vector3 hitDirection, DamageType damageType) {
            }

            public void AttachAerostat(int targetID, Vector3 worldAttachPoint) {
            }
        }

        /// <summary>
        /// Example: with managers [A, B], both of type T and only B containing 5, Dial&lt;T&gt;(5)
        /// skips A and returns B. If T is not one of the wrapper's interfaces, the final cast
        /// throws InvalidCastException.
        /// </summary>
        public T Dial<T>(int checkId) where T : IDialableManager {
            for (var i = 0; i < managerList.Length; i++) {
                var manager = managerList[i];
                // The type test runs first, so IsContainsID is asked only of managers of the
                // requested kind, and an earlier entry wins when two claim the same ID.
                if (manager is T && manager.IsContainsID(checkId))
                    return (T)manager;
            }
            
            return (T)dialable;
        }
    }
}
