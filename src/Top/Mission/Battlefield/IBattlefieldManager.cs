/*
 * Registers sources of activity by creator ID, kind, point and radius. Callers can read the
 * members of a battlefield by ID, reset them all, or count them.
 */
using Brarorix.Injectro.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Battlefield
{
    public enum BfSourceType
    {
        PlayerPoliceAttention,
        PlayerShoot,
        PlayerShootHit,
        NPCShoot,
        Explosion,
        PlayerInDangerArea
    }

    public interface IBattlefieldManager : IBean
    {
        void RegisterSource(int creatorID, BfSourceType sourceType, Vector3 point, float radius);
        /// <summary>
        /// Takes the caller's list by ref, so results can be written into an existing list.
        /// </summary>
        void GetBattlefieldMembers(int battlefieldID, ref List<BattlefieldMemberInfo> members);
        void ResetAllBattlefields();
        int GetBattlefieldsCount();
    }
}
