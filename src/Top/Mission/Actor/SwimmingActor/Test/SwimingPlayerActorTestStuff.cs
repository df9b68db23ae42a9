using Brarorix.Top.Mission.Actor.DefaultActor.Test;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor.Test
{
    /// <summary>
    /// Scene helper for tests: holds scene references and runs the given actor's update loops.
    /// </summary>
    public class SwimingPlayerActorTestStuff: MonoBehaviour
    {
        public ComplexPlayerPresenter ComplexPlayerPresenter;
        public Transform StartPoint;
        public DefaultPlayerActorTestTrigger[] SimpleMovementTriggers;
        public DefaultPlayerActorTestTrigger[] DiveMovementTriggers;
        public DefaultPlayerActorTestTrigger dontTouchTrigger;

        private IPlayerActor carActor;

        public void PlayCarActor(IPlayerActor value)
        {
            // Despite the name, any IPlayerActor may be passed; null stops the updates.
            carActor = value;
        }

        private void Update()
        {
            // Nothing runs until an actor has been supplied.
            if (carActor != null)
            {
                carActor.ProcessUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (carActor != null)
            {
                carActor.ProcessFixedUpdate();
            }
        }
    }
}
