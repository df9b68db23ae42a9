/*
 * Two test contracts each add a bool IsPlayed query, one extending IDefaultPlayerActor and the
 * other extending IPlayerActor directly.
 */
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.Test
{
    public interface ITestPlayerActor1 : IDefaultPlayerActor
    {
        bool IsPlayed();
    }

    public interface ITestPlayerActor2 : IPlayerActor
    {
        bool IsPlayed();
    }
}
