using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// Distances at which the camera target fades: opaque beyond OpaqueDistance, MinAlpha at FadedDistance.
    /// </summary>
    [Serializable]
    public class TransparencyProcessInfo
    {
        public float OpaqueDistance = 1.5f;
        public float FadedDistance = 0.5f;
        [Range(0f, 1f)]
        public float MinAlpha = 0.2f;
    }

    /// <summary>
    /// Fades the follow target's materials when the camera comes close to it.
    /// </summary>
    public class TransparencyHandler
    {
        private TransparencyProcessInfo info;
        private readonly List<Material> materials = new List<Material>();

        public void Init(TransparencyProcessInfo processInfo)
        {
            info = processInfo;
        }

        public void SetMaterials(List<Material> newMaterials)
        {
            ClearMaterials();
            if (newMaterials != null)
            {
                materials.AddRange(newMaterials);
            }
        }

        /// <summary>
        /// Makes the current materials opaque again and forgets them.
        /// </summary>
        public void ClearMaterials()
        {
            SetAlpha(1f);
            materials.Clear();
        }

        public void Process(float camToTargetDistance)
        {
            if (info == null || materials.Count == 0)
            {
                return;
            }

            var t = Mathf.InverseLerp(info.FadedDistance, info.OpaqueDistance, camToTargetDistance);
            SetAlpha(Mathf.Lerp(info.MinAlpha, 1f, t));
        }

        private void SetAlpha(float alpha)
        {
            foreach (var material in materials)
            {
                if (material == null)
                {
                    continue;
                }

                var color = material.color;
                if (!Mathf.Approximately(color.a, alpha))
                {
                    color.a = alpha;
                    material.color = color;
                }
            }
        }
    }
}
