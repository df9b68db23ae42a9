/*
 * Holds one battlefield member's ID, source type and starting circle (center and radius), all set
 * by the constructor.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Battlefield
{
    public struct BattlefieldMemberInfo
    {
        public readonly int MemberID;
        /// <summary>
        /// Unlike the other fields, SourceType is not readonly and can be reassigned after
        /// construction.
        /// </summary>
        public BfSourceType SourceType;
        public readonly Vector3 InitCenter;
        public readonly float InitRadius;

        public BattlefieldMemberInfo(int memberID, BfSourceType sourceType, Vector3 center, float radius)
        {
            MemberID = memberID;
            SourceType = sourceType;
            InitCenter = center;
            InitRadius = radius;
        }
    }
}
