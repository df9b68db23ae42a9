/*
 * Counting starts when a mission scene loads and stops, with a save, when a menu scene loads. Each
 * Update while counting first sends a due GamePlayStatus report, then adds the frame's scaled
 * delta to the session time and to the active actor's track, then checks which milestones were
 * crossed. The total is the integer seconds loaded once at start plus the session time, which
 * nothing resets, so a save never changes the total. Actor tracks are keyed by the type name set
 * through ActiveActor and are saved with the total on each status report, menu load, pause and
 * quit. Timed analytics events carry the same parameter set as the status report.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Mission.Actor;
using UnityEngine;

namespace Brarorix.Top.Global.TimeTracking
{
    /// <summary>
    /// Counts play time (scaled) while a mission scene is loaded, in total over all sessions and
    /// per player actor. It reports GamePlayStatus at once and then every period from remote
    /// config, sends the TimeInGame milestones and stamps timed events with the play time.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager), typeof(IRemoteConfigManager), typeof(ILoadSceneManager), typeof(IAnalyticsManager))]
    public class GameplayTrackingManager : MonoBehaviour, IGameplayTrackingManager, ITimedAnalyticManager
    {
        /// <summary>
        /// Play time of one actor type, kept over sessions.
        /// </summary>
        [Serializable]
        public class ActorTrack
        {
            public float PlayTime;
        }

        /// <summary>
        /// Preference key for the total play time, stored as whole seconds.
        /// </summary>
        private const string TotalPlayTimeKey = "TotalPlayTime";
        /// <summary>
        /// Preference key for the whole actor-key to ActorTrack dictionary, saved as one value.
        /// </summary>
        private const string ActorsTracksKey = "ActorsTracks";
        /// <summary>
        /// Suffix cut from an actor type name to form its key.
        /// </summary>
        private const string ActorPostfix = "PlayerActor";

        /// <summary>
        /// Milestones of the total play time in seconds. TimeInGame20s is sent by session time.
        /// </summary>
        private static readonly KeyValuePair<int, AnalyticsEventType>[] milestones =
        {
            new KeyValuePair<int, AnalyticsEventType>(60, AnalyticsEventType.TimeInGame1m),
            new KeyValuePair<int, AnalyticsEventType>(120, AnalyticsEventType.TimeInGame2m),
            new KeyValuePair<int, AnalyticsEventType>(180, AnalyticsEventType.TimeInGame3m),
            new KeyValuePair<int, AnalyticsEventType>(300, AnalyticsEventType.TimeInGame5m),
            new KeyValuePair<int, AnalyticsEventType>(600, AnalyticsEventType.TimeInGame10m),
            new KeyValuePair<int, AnalyticsEventType>(900, AnalyticsEventType.TimeInGame15m),
            new KeyValuePair<int, AnalyticsEventType>(1800, AnalyticsEventType.TimeInGame30m),
            new KeyValuePair<int, AnalyticsEventType>(3600, AnalyticsEventType.TimeInGame1h),
            new KeyValuePair<int, AnalyticsEventType>(7200, AnalyticsEventType.TimeInGame2h),
            new KeyValuePair<int, AnalyticsEventType>(28800, AnalyticsEventType.TimeInGame8h),
            new KeyValuePair<int, AnalyticsEventType>(86400, AnalyticsEventType.TimeInGame24h),
            new KeyValuePair<int, AnalyticsEventType>(172800, AnalyticsEventType.TimeInGame48h),
        };

        /// <summary>
        /// Compared with sessionTime, which keeps growing across missions in one run, so
        /// TimeInGame20s is sent at most once per run.
        /// </summary>
        private const float SessionMilestone = 20f;

        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private IRemoteConfigManager remoteConfigManager;
        [Inject] private IGameModeManager gameModeManager;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IAnalyticsManager analyticsManager;

        /// <summary>
        /// Every key held here was added by ActiveActor, so the indexer in Update finds the active
        /// key.
        /// </summary>
        private Dictionary<string, ActorTrack> actorsTracks;
        /// <summary>
        /// Only read in PostResolved, so saves that write the running total do not feed back into
        /// this field.
        /// </summary>
        private int savedTotalTime;
        private float sessionTime;
        /// <summary>
        /// Session time at which the next GamePlayStatus report is due.
        /// </summary>
        private float nextReportTime;
        /// <summary>
        /// Added to a time counted in seconds, so it acts as a period in seconds.
        /// </summary>
        private float statusPeriod;
        private bool isTracking;
        /// <summary>
        /// Null until the first ActiveActor call; until then no actor track grows.
        /// </summary>
        private string activeActorKey;
        private Vector3 playerPosition;

        public void PostResolved()
        {
            savedTotalTime = preferenceManager.LoadValue(TotalPlayTimeKey, 0);
            // A stored null falls back to an empty dictionary, so later lookups and adds never
            // meet null.
            actorsTracks = preferenceManager.LoadValue(ActorsTracksKey, new Dictionary<string, ActorTrack>())
                           ?? new Dictionary<string, ActorTrack>();
            statusPeriod = remoteConfigManager.GetLongValue(RemoteConfigParameterName.GameplayStatusUpdateTime);
            loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Global);
        }

        public void ActiveActor(IPlayerActor actor)
        {
            // A type named DefaultPlayerActor gives the key "Default", which reports send as
            // "DefaultTime".
            string typeName = actor.GetType().Name;
            activeActorKey = typeName.EndsWith(ActorPostfix)
                ? typeName.Substring(0, typeName.Length - ActorPostfix.Length)
                : typeName;

            // A track loaded from earlier sessions is kept and keeps growing; only new types get a
            // fresh one.
            if (!actorsTracks.ContainsKey(activeActorKey))
            {
                actorsTracks.Add(activeActorKey, new ActorTrack());
            }
        }

        public void PlayerPosition(Vector3 position)
        {
            playerPosition = position;
        }

        public void SendEvent(AnalyticsEventType analyticsEventType)
        {
            SendEvent(analyticsEventType, null);
        }

        public void SendEvent(AnalyticsEventType analyticsEventType, string eventValue)
        {
            // A null value goes out as an empty string, so both overloads reach the analytics
            // manager with a non-null value.
            analyticsManager.SendEventParams(analyticsEventType, eventValue ?? string.Empty, BuildParameters());
        }

        private void OnSceneLoad(SceneEventParametrs sceneEvent)
        {
            if (sceneEvent.SceneContainer == null)
            {
                return;
            }

            if (sceneEvent.SceneContainer.SceneType == SceneType.Mission)
            {
                // The first report goes out on the next frame, with the actor and position set
                // after the load.
                isTracking = true;
                // Sets the due time to now, so the next Update reports at once. With a period of
                // 30 and a load at session time 100, reports go out at 100, 130, 160 and so on.
                nextReportTime = sessionTime;
            }
            else if (sceneEvent.SceneContainer.SceneType == SceneType.Menu && isTracking)
            {
                isTracking = false;
                Save();
            }
        }

        private void Update()
        {
            if (!isTracking)
            {
                return;
            }

            // The check runs before the frame's delta is added, so a report carries the time up to
            // the previous frame.
            if (sessionTime >= nextReportTime)
            {
                // Moving the due time from its old value, not from now, keeps reports on a fixed
                // grid even when a frame overshoots.
                nextReportTime += statusPeriod;
                SendStatus();
            }

            // The totals before and after this frame make each milestone fire only on the frame
            // that crosses it.
            float previousTotal = GetTotalTime();
            float previousSession = sessionTime;
            sessionTime += Time.deltaTime;

            if (activeActorKey != null)
            {
                actorsTracks[activeActorKey].PlayTime += Time.deltaTime;
            }

            float total = GetTotalTime();
            if (previousSession < SessionMilestone && sessionTime >= SessionMilestone)
            {
                analyticsManager.SendEvent(AnalyticsEventType.TimeInGame20s);
            }

            foreach (var milestone in milestones)
            {
                // With a total of 59.98 and a delta of 0.03, the total becomes 60.01, so only
                // TimeInGame1m is sent. On the next frame the previous total is already at least
                // 60, so it is not sent again.
                if (previousTotal < milestone.Key && total >= milestone.Key)
                {
                    analyticsManager.SendEvent(milestone.Value);
                }
            }
        }

        private void SendStatus()
        {
            analyticsManager.SendEventParams(AnalyticsEventType.GamePlayStatus, BuildParameters());
            Save();
        }

        private Dictionary<string, object> BuildParameters()
        {
            var parameters = new Dictionary<string, object>
            {
                { "time", (int) GetTotalTime() },
                { "posX", playerPosition.x },
                { "posZ", playerPosition.z },
                { "mode", gameModeManager.CurrentGameMode() },
            };

            foreach (var track in actorsTracks)
            {
                // Whole seconds per actor, added next to the fixed keys.
                parameters[track.Key + "Time"] = (int) track.Value.PlayTime;
            }

            return parameters;
        }

        private float GetTotalTime()
        {
            return savedTotalTime + sessionTime;
        }

        private void Save()
        {
            // The fraction is dropped on save, so a total of 125.7 is stored as 125.
            preferenceManager.SaveValue(TotalPlayTimeKey, (int) GetTotalTime());
            preferenceManager.SaveValue(ActorsTracksKey, actorsTracks);
        }

        private void OnApplicationPause(bool pause)
        {
            // Only saves when the app goes into the background, and only while a mission is being
            // tracked.
            if (pause && isTracking)
            {
                Save();
            }
        }

        private void OnApplicationQuit()
        {
            if (isTracking)
            {
                Save();
            }
        }
    }
}
