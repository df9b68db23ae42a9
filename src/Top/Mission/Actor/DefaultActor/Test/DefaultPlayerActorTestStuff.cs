/*
 * Scene-side holder that the tests locate with FindObjectOfType: it exposes the player presenter,
 * the start point, ordered trigger arrays for the movement tests, the melee and ranged weapon
 * configs, the fight trigger and the physics box.
 */
using UnityEngine;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class DefaultPlayerActorTestStuff : MonoBehaviour
    {
        public ComplexPlayerPresenter         ComplexPlayerPresenter;
        public Transform                                  StartPoint;
        public DefaultPlayerActorTestTrigger[] SimpleMovementTriggers;
        public DefaultPlayerActorTestTrigger[] AimMovementTriggers;
        public DefaultPlayerActorTestTrigger[] JumpTriggers;
        public MeleeWeaponInfo TestWeaponConfig;
        public RangeWeaponInfo TestRangedWeaponConfig;
        public DefaultPlayerActorTestTrigger FightTrigger;
        public Rigidbody TestPhysicsBox;
    }
}
