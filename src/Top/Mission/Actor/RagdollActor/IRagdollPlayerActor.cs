/*
 * Ragdoll actor contract that extends IPlayerActor with wake-up queries and callbacks.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.RagdollActor
{
    public interface IRagdollPlayerActor : IPlayerActor
    {
        /// <summary>
        /// The velocity defaults to Vector3.zero when it is omitted.
        /// </summary>
        void Play(IPlayerActor actorAfterStandUp, Vector3 velocity = default(Vector3));
        bool IsRagdollCanWakeUp();
        void RagdollEndStandUp();
        void RagdollFailWakeupAttempt();
    }
}
