/*
 * Gameplay tracking contract that is given the active IPlayerActor and a Vector3 player position.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using UnityEngine;

namespace Brarorix.Top.Global.TimeTracking
{
    public interface IGameplayTrackingManager : IBean, IPostResolved
    {
        void ActiveActor(IPlayerActor actor);
        void PlayerPosition(Vector3 position);
    }
}
