/*
 * Melee target queries: fill the caller's list with targets within a distance of a position,
 * measure the distance to a target id, and fetch a target's transform.
 */
using Brarorix.Injectro.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    public interface IMeleeTargetManager : IBean
    {
        void GetTargetsInRange(Vector3 position, float distance, ref List<MeleeTargetnfo> result);
        float GetDistanceToTarget(int targetId, Vector3 position);
        Transform GetTargetTransform(int id);
    }
}
