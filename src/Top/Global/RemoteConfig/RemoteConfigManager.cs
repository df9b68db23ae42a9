/*
 * Holds typed remote config parameters, starting from built-in defaults, which a Firebase loader
 * can update. PostResolved builds the maps, starts the load with the defaults keyed by Key, and
 * creates the event controller. When loading finishes, ReadConfig updates the parameter map. Then,
 * through the main thread executor, the AudienceNumber value is sent to analytics and
 * OnLoadRemoteConfigEvent listeners are notified. The getters look parameters up by enum name and
 * return a fixed fallback when a name is absent or its value has another runtime type.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainThread;
using UnityEngine;

namespace Brarorix.Top.Global.RemoteConfig
{
    [Singleton]
    [PostResolveDependency(typeof(IAnalyticsManager), typeof(IMainThreadExecutor))]
    public class RemoteConfigManager : MonoBehaviour, IRemoteConfigManager, IPostResolved
    {
        [Inject] private IAnalyticsManager analyticsManager;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IMainThreadExecutor mainThreadExecutor;

        /// <summary>
        /// These fallbacks are not the table defaults. If AudienceNumber is missing or mistyped,
        /// GetLongValue returns 1, not the table's -1.
        /// </summary>
        private const long DefaultLongParameter = 1;
        private const double DefaultDoubleParameter = 1.0;
        private const string DefaultStringParameter = ""; 
        
        /// <summary>
        /// The boxed runtime type of each Value must match the getter used for it: -1L is a long
        /// and 35.5 is a double. A repeated ParameterName or Key would make Dictionary.Add throw in
        /// InitDefaultgParameters.
        /// </summary>
        private readonly RemoteConfigParameter[] defaultParameters = {
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.AudienceNumber, ParameterType = RemoteConfigParameterType.Long, Value = -1L, Key = "AudienceNumber"},
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.RewardAdsTime, ParameterType = RemoteConfigParameterType.Long, Value = -1L, Key = "RewardAdsTime" },
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.GameplayStatusUpdateTime, ParameterType = RemoteConfigParameterType.Long, Value = 180L, Key = "GameplayStatusUpdateTime" },
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.MediumQualityFPSThreshold, ParameterType = RemoteConfigParameterType.Double, Value = 35.5, Key = "MediumQualityFPSThreshold"},
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.HighQualityFPSThreshold, ParameterType = RemoteConfigParameterType.Double, Value = 40.5, Key = "HighQualityFPSThreshold"},
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.UltraQualityFPSThreshold, ParameterType = RemoteConfigParameterType.Double, Value = 55.5, Key = "UltraQualityFPSThreshold"},
            new RemoteConfigParameter { ParameterName = RemoteConfigParameterName.ApplyResolutionScale, ParameterType = RemoteConfigParameterType.Boolean, Value = false, Key = "ApplyResolutionScale"},

        };

        /// <summary>
        /// This map is passed by ref to ReadConfig, which can fill or replace it with loaded
        /// values.
        /// </summary>
        private Dictionary<RemoteConfigParameterName, RemoteConfigParameter> remoteConfigParameters;

        /// <summary>
        /// Maps each parameter's Key to its default Value, as handed to the loader.
        /// </summary>
        private Dictionary<string, object> defaultValues;

        private FireBaseRemoteConfigLoader configLoader;

        private EventController<OnLoadRemoteConfigEvent, OnLoadRemoteConfigEventParametrs> eventController;

        public void PostResolved()
        {
            InitDefaultgParameters();
            configLoader = new FireBaseRemoteConfigLoader();
            // OnRemoteConfigLoaded is the completion callback.
            configLoader.StartLoadRemoteConfig(defaultValues, OnRemoteConfigLoaded);
            eventController = new EventController<OnLoadRemoteConfigEvent, OnLoadRemoteConfigEventParametrs>(this.loadSceneManager, true);
        }

        public long GetLongValue(RemoteConfigParameterName parameterName)
        {
            RemoteConfigParameter parameter = GetParameter(parameterName);
            if (parameter == null)
            {
                return DefaultLongParameter;
            }

            // The check is on the exact runtime type. A value stored as a boxed int, for example
            // 5, is not a long, so the method returns 1 instead of 5.
            if (parameter.Value.GetType() != typeof(long))
            {
                return DefaultLongParameter;
            }

            return (long) parameter.Value;
        }

        public double GetDoubleValue(RemoteConfigParameterName parameterName)
        {
            RemoteConfigParameter parameter = GetParameter(parameterName);
            if (parameter == null)
            {
                return DefaultDoubleParameter;
            }

            if (parameter.Value.GetType() != typeof(double))
            {
                return DefaultDoubleParameter;
            }

            return (double) parameter.Value;
        }

        public string GetStringValue(RemoteConfigParameterName parameterName)
        {
            RemoteConfigParameter parameter = GetParameter(parameterName);
            if (parameter == null)
            {
                return DefaultStringParameter;
            }

            if (parameter.Value.GetType() != typeof(string))
            {
                return DefaultStringParameter;
            }

            return (string) parameter.Value;
        }

        /// <summary>
        /// Unlike the other getters, this one uses false as its fallback rather than a named
        /// constant.
        /// </summary>
        public bool GetBoolValue(RemoteConfigParameterName parameterName)
        {
            RemoteConfigParameter parameter = GetParameter(parameterName);
            if (parameter == null)
            {
                return false;
            }

            if (parameter.Value.GetType() != typeof(bool))
            {
                return false;
            }

            return (bool) parameter.Value;
        }

        /// <summary>
        /// This needs PostResolved to have run first, since eventController is created there.
        /// </summary>
        public void AddListener<TA>(Action<OnLoadRemoteConfigEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : OnLoadRemoteConfigEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<OnLoadRemoteConfigEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : OnLoadRemoteConfigEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }


        /// <summary>
        /// TryGetValue leaves val null when the name is absent, and the getters turn that into
        /// their fallback.
        /// </summary>
        private RemoteConfigParameter GetParameter(RemoteConfigParameterName parameterName)
        {
            RemoteConfigParameter val = null;
            remoteConfigParameters.TryGetValue(parameterName, out val);
            return val;
        }

        private void OnRemoteConfigLoaded()
        {
            // ReadConfig runs directly in the callback. Only the analytics call and listener
            // notification go through mainThreadExecutor.
            configLoader.ReadConfig(ref remoteConfigParameters);
            mainThreadExecutor.Run(() =>
            {
                // Reports the value as read from the map: the loaded one, -1 if the default was
                // kept, or 1 if the stored type is not a long.
                analyticsManager.SendEvent(AnalyticsEventType.AudienceNumber,
                    GetLongValue(RemoteConfigParameterName.AudienceNumber).ToString());
                this.eventController.RaiseEvent<OnLoadRemoteConfigEvent>(default(OnLoadRemoteConfigEventParametrs));
            }, EventContextType.Scene);
        }

        /// <summary>
        /// Every call makes new dictionaries and fills both from defaultParameters, one entry per
        /// parameter.
        /// </summary>
        private void InitDefaultgParameters()
        {
            remoteConfigParameters = new Dictionary<RemoteConfigParameterName, RemoteConfigParameter>();
            defaultValues = new Dictionary<string, object>();
            foreach (var parameter in defaultParameters)
            {
                remoteConfigParameters.Add(parameter.ParameterName, parameter);
                defaultValues.Add(parameter.Key, parameter.Value);
            }
        }
    }
}
