/*
 * Stores one humanoid bone's type with its local position, rotation and scale, all relative to its
 * parent.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    public struct CacheBoneInfo
    {
        public HumanBodyBones BoneType;
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;
    }
}
