/*
 * Scene-side holder the free-fall tests find by type: the presenter being tested, its start
 * position, and trigger volumes whose IsTriggered state the tests assert.
 */
using Brarorix.Top.Mission.Actor.DefaultActor.Test;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.FreeFallActor.Test
{
    public class FreeFallTestStuff : MonoBehaviour
    {
        public ComplexPlayerPresenter ComplexPlayerPresenter;
        public Transform StartPoint;
        public DefaultPlayerActorTestTrigger[] AimMovementTriggers;
        public DefaultPlayerActorTestTrigger ForwardTrigger;
        public DefaultPlayerActorTestTrigger FarForwardTrigger;
        public DefaultPlayerActorTestTrigger LeftTrigger;
    }
}
