/*
 * Holds the scene references for a swimming test setup and forwards Unity's frame and physics
 * callbacks to the one actor last given to PlayActor. Nothing is driven until PlayActor receives a
 * non-null actor.
 */
using Brarorix.Top.Mission.Actor.DefaultActor.Test;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor.Test
{
    public class SwimingPlayerActorTestStuff: MonoBehaviour
    {
        public ComplexPlayerPresenter ComplexPlayerPresenter;
        public Transform StartPoint;
        public DefaultPlayerActorTestTrigger[] SimpleMovementTriggers;
        public DefaultPlayerActorTestTrigger[] DiveMovementTriggers;
        public DefaultPlayerActorTestTrigger dontTouchTrigger;

        /// <summary>
        /// Only one actor is driven at a time; a new PlayActor call replaces the old one.
        /// </summary>
        private IPlayerActor updatedActor;

        public void PlayActor(IPlayerActor value)
        {
            // Null stops the updates.
            updatedActor = value;
        }

        private void Update()
        {
            if (updatedActor != null)
            {
                // Per-frame work such as movement and water checks runs here.
                updatedActor.ProcessUpdate();
            }
        }

        private void FixedUpdate()
        {
            if (updatedActor != null)
            {
                // Physics-rate work such as the swimming stamina drain runs here.
                updatedActor.ProcessFixedUpdate();
            }
        }
    }
}
