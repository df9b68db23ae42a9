/*
 * Holds per-character links to a model's rigidbodies, colliders, hit targets, collision routers,
 * weapon mount and humanoid bones. It also keeps a short-lived snapshot of the bones' local
 * transforms. InitLinks, run from the inspector context menu, fills the arrays from all children,
 * inactive ones included. It builds the bone list from the Animator's avatar. SaveBonesCache
 * records the pose, and the snapshot counts as current for 0.1 s. Copy code elsewhere can then
 * read it through GetCacheBoneInfo.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using UnityEngine;

namespace Brarorix.Top.Mission.Common
{
    [Serializable]
    public class BodyBone
    {
        public HumanBodyBones BoneType;
        public Transform Transform;
    }

    /// <summary>
    /// Empty marker component. InitLinks uses it to find the weapon mount transform.
    /// </summary>
    public class WeaponPlaceholderPseudoTag : MonoBehaviour { }

    public class ModelHelper : MonoBehaviour
    {
        private const float CacheLifeTime = 0.1f;
        public List<BodyBone> BodyBones = new List<BodyBone>();

        public Rigidbody[] Rigidbodies;
        public Collider[] Colliders;
        public Hittable[] Hittables;
        public CollisionEnterRouter[] CollisionEnterRouters = new CollisionEnterRouter[0];

        public Transform WeaponPlaceholder;

        private readonly List<CacheBoneInfo> bonesCache = new List<CacheBoneInfo>(50);
        private float cacheSaveTime;

        [ContextMenu("Init Links")]
        public void InitLinks()
        {
            Rigidbodies = GetComponentsInChildren<Rigidbody>(true);
            Colliders = GetComponentsInChildren<Collider>(true);
            Hittables = GetComponentsInChildren<Hittable>(true);
            CollisionEnterRouters = GetComponentsInChildren<CollisionEnterRouter>(true);

            var placeholderTag = GetComponentInChildren<WeaponPlaceholderPseudoTag>(true);
            // If there is no marker, the WeaponPlaceholder reference is left unchanged.
            if (placeholderTag)
            {
                WeaponPlaceholder = placeholderTag.transform;
            }

            var animator = GetComponent<Animator>();
            // Without an animator or avatar, the component arrays are still refreshed, but
            // BodyBones is left as it was.
            if (animator == null || animator.avatar == null)
            {
                Debug.LogError("Can not auto fill body bones without animator and avatar.");
                return;
            }
            BodyBones.Clear();

            // Skips LastBone, which is the enum's count entry, and any bone the avatar does not
            // map. Only bones that really exist are listed.
            foreach (HumanBodyBones bodyBone in Enum.GetValues(typeof(HumanBodyBones)))
            {
                if (bodyBone == HumanBodyBones.LastBone) continue;

                var transform = animator.GetBoneTransform(bodyBone);
                if (transform == null) continue;

                BodyBones.Add(new BodyBone
                {
                    BoneType = bodyBone,
                    Transform = transform
                });
            }
        }

        /// <summary>
        /// Linear search. Returns null when the bone is not listed.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones boneType)
        {
            for (var i = 0; i < BodyBones.Count; i++)
            {
                var bodyBone = BodyBones[i];
                if (bodyBone.BoneType == boneType)
                {
                    return bodyBone.Transform;
                }
            }
            return null;
        }

        public bool IsHaveActialCache()
        {
            return Time.time - cacheSaveTime <= CacheLifeTime;
        }

        /// <summary>
        /// Replaces the whole snapshot with each bone's local position, rotation and scale, and
        /// stamps the time.
        /// </summary>
        public void SaveBonesCache()
        {
            bonesCache.Clear();

            for (var i = 0; i < BodyBones.Count; i++)
            {
                var bodyBone = BodyBones[i];
                bonesCache.Add(new CacheBoneInfo
                {
                    BoneType = bodyBone.BoneType,
                    LocalPosition = bodyBone.Transform.localPosition,
                    LocalRotation = bodyBone.Transform.localRotation,
                    LocalScale = bodyBone.Transform.localScale
                });
            }

            cacheSaveTime = Time.time;
        }

        /// <summary>
        /// Returns the default value when the bone is not in the snapshot. Callers compare against
        /// that value to tell the two cases apart.
        /// </summary>
        public CacheBoneInfo GetCacheBoneInfo(HumanBodyBones bodyBone)
        {
            for (var i = 0; i < bonesCache.Count; i++)
            {
                var cache = bonesCache[i];
                if (cache.BoneType == bodyBone)
                {
                    return cache;
                }
            }
            return default(CacheBoneInfo);
        }
    }
}
