/*
 * A ScriptableObject asset describing one quality preset. It holds the Unity quality level index
 * to apply, a far clip plane distance, the highest shader LOD allowed, a screen size scale, and
 * keys for a title and for analytics. The values are set in the editor and read through get-only
 * properties.
 */
using System;
using Brarorix.Shaders;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brarorix.Top.Global.Performance
{
    [CreateAssetMenu(fileName = "QualityConfig", menuName = "QualityManager/Create QualityConfig", order = 1)]
    public class QualityConfig : ScriptableObject
    {
        [SerializeField] private string titleKey = "localizationKey";
        [SerializeField] private string analyticKey = "analyticKey";

        [Tooltip("Индекс который будет применен в UnityEngine.QualitySettings.SetQualityLevel(index)")] [SerializeField]
        private int unityQualitySettingsIndex = default;

        [SerializeField] private float farClipPlane = 200;
        [SerializeField] private ShaderLOD maxShaderLOD = ShaderLOD.LOW;
        
        /// <summary>
        /// Range only limits the inspector slider to 0.5–1.0; it does not clamp a value assigned
        /// any other way.
        /// </summary>
        [SerializeField] [Range(0.5f, 1.0f)] private float screenSizeScale = 1.0f;

        public int UnityQualitySettingsIndex => unityQualitySettingsIndex;
        public string TitleKey => titleKey;

        public float FarClipPlane => farClipPlane;

        public ShaderLOD MaxShaderLOD => maxShaderLOD;
        
        public float ScreenSizeScale => screenSizeScale;
        
        public string AnalyticKey => analyticKey;
    }
}
