/*
 * Picks a quality preset from the configs list and applies it. Each preset sets the Unity quality
 * level, a global shader LOD limit and a screen resolution, which is scaled only when a remote
 * config flag is on. On PostResolved it captures the device resolution, warms the preload shaders,
 * and restores the index saved in preferences. SetConfig validates the index, saves it, applies
 * the preset, and raises QualityChangeEvent to listeners registered through AddListener.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Shaders;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using UnityEngine;

namespace Brarorix.Top.Global.Performance
{
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager), typeof(IPreferenceManager), typeof(IRemoteConfigManager))]
    public partial class QualityManager : MonoBehaviour, IQualityManager
    {
        #region Embdeded type

        public class QualityChangeEvent : BaseEvent
        {
        }

        #endregion

        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IRemoteConfigManager remoteConfigManager;

        [SerializeField] private ShaderVariantCollection preloadShaders;

        [SerializeField] private int defaultConfigIndex = 1;

        [SerializeField] private List<QualityConfig> configs = new List<QualityConfig>();
        /// <summary>
        /// -1 means no preset has been applied yet. It never equals a valid index, so the first
        /// SetConfig always applies, even for index 0.
        /// </summary>
        private int currentConfigIndex = -1;

        /// <summary>
        /// Captured once, so every preset scales from the original resolution instead of
        /// compounding earlier scaling.
        /// </summary>
        private Resolution defaultDeviceResolution;

        private EventController<QualityChangeEvent, QualityChangeEventParametrs> eventController;

        public void PostResolved()
        {
            eventController = new EventController<QualityChangeEvent, QualityChangeEventParametrs>(loadSceneManager, true);

            defaultDeviceResolution = Screen.currentResolution;
            var currentIndex = preferenceManager.LoadValue("QualitySettingsIndexKey", defaultConfigIndex);

            if (preloadShaders?.isWarmedUp == false)
            {
                preloadShaders.WarmUp();
            }

            // A saved or default index that no longer fits the configs list is clamped into range.
            SetConfig(Mathf.Clamp(currentIndex, 0, configs.Count - 1));
        }

        public void AddListener<TA>(System.Action<QualityChangeEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : QualityChangeEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(System.Action<QualityChangeEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : QualityChangeEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        public List<string> GetAvailableConfigsName()
        {
            List<string> resultsName = new List<string>();

            foreach (var config in configs)
            {
                resultsName.Add(config.TitleKey);
            }

            return resultsName;
        }

        public int GetCurrentConfigIndex()
        {
            return currentConfigIndex;
        }

        public int GetConfigsCount()
        {
            return configs?.Count ?? 0;
        }

        /// <summary>
        /// Throws until a preset has been applied, because the index is still -1 then.
        /// </summary>
        public float GetMaxFarClipPlane()
        {
            if (currentConfigIndex < 0 || currentConfigIndex > configs.Count - 1)
            {
                throw new System.IndexOutOfRangeException();
            }

            return configs[currentConfigIndex].FarClipPlane;
        }

        public void SetConfig(int index)
        {
            if (index < 0 || index > configs.Count - 1)
            {
                throw new System.IndexOutOfRangeException();
            }

            // Selecting the current index again does nothing: nothing is saved, applied or raised.
            if (currentConfigIndex == index)
            {
                return;
            }

            var config = GetQualityConfigByIndex(index);
            currentConfigIndex = index;
            preferenceManager.SaveValue("QualitySettingsIndexKey", currentConfigIndex);
            ApplyConfigs(config);
        }

        /// <summary>
        /// Requires an applied preset, since the index is used directly to read the list.
        /// </summary>
        public string GetCurrentQualityAnalyticId()
        {
            return configs[GetCurrentConfigIndex()].AnalyticKey;
        }

        private QualityConfig GetQualityConfigByIndex(int index)
        {
            return configs[index];
        }

        private void ApplyConfigs(QualityConfig config)
        {
            var unitySettingsIndex = config.UnityQualitySettingsIndex;
            var shaderLOD = config.MaxShaderLOD;

            // Passing true also applies the expensive changes of that quality level right away.
            QualitySettings.SetQualityLevel(unitySettingsIndex, true);
            Shader.globalMaximumLOD = (int) shaderLOD;

            var isResolutionScaleChangerEnabled = remoteConfigManager.GetBoolValue(RemoteConfigParameterName.ApplyResolutionScale);
            // Example: 1920x1080 with ScreenSizeScale 0.75 and the flag on gives RoundToInt(1440)
            // by RoundToInt(810), which is 1440x810. With the flag off the resolution stays
            // 1920x1080.
            int width = Mathf.RoundToInt(defaultDeviceResolution.width * (isResolutionScaleChangerEnabled ? config.ScreenSizeScale : 1f));
            int height = Mathf.RoundToInt(defaultDeviceResolution.height * (isResolutionScaleChangerEnabled ? config.ScreenSizeScale : 1f));

            Screen.SetResolution(width, height, true);

            // Outside play mode the settings still change, but no event is raised.
            if (Application.isPlaying)
            {
                eventController.RaiseEvent<QualityChangeEvent>(new QualityChangeEventParametrs());
            }
        }
    }
}
