/*
 * Play-mode integration tests for the gameplay tracking manager. Each test mocks preferences,
 * remote config, game mode, scene loading and analytics, then loads a test scene and replays the
 * captured scene-load listeners with a Mission scene. It then runs time at 100x speed. The stored
 * total play time decides which time-in-game milestones are already behind the player. Assertions
 * check which milestone events were sent and read the parameters of the latest captured report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.TimeTracking.Test
{
    public class GameplayTrackingManagerTest : Injectro.Test.Integration.BaseLoadSceneForTest
    {
        /// <summary>
        /// The mocked remote config returns this as the status update period in seconds. Time
        /// assertions allow one second either side of multiples of it.
        /// </summary>
        private const int TimeTrackingUpdateTime = 45;
        private IAnalyticsManager analyticsManager;
        private IGameplayTrackingManager gameplayTrackingManager;
        /// <summary>
        /// Holds only the dictionary from the most recent two-argument SendEventParams call.
        /// </summary>
        private Dictionary<string, object> lastParamDict;

        protected override string SceneName
        {
            get
            {
                return "TimeTrackingManagerTestScene";
            }
        }

        [UnityTest]
        [Timeout(1000 * 250)]
        public IEnumerator TInGame_first_start_2m_posXZ()
        {
            yield return MockLoadPrefsAndSceanLoad(0);
            gameplayTrackingManager.PlayerPosition(Vector3.one);
            gameplayTrackingManager.ActiveActor(new DefaultPlayerActor());
            // WaitForSeconds counts scaled time, so a 45-second wait passes in roughly half a real
            // second. Frame granularity is why the time checks use ranges.
            Time.timeScale = 100f;

            yield return new WaitForSeconds(4.5f);
            Assert.That(lastParamDict["time"], Is.EqualTo(0));
            Assert.That(lastParamDict["posX"], Is.EqualTo(1));
            Assert.That(lastParamDict["posZ"], Is.EqualTo(1));

            // After 49.5 game seconds in total, the 20-second milestone has passed and one
            // periodic report of about 45 seconds is expected.
            yield return new WaitForSeconds(TimeTrackingUpdateTime);
            Assert.That(lastParamDict["DefaultTime"], Is.InRange(TimeTrackingUpdateTime - 1, TimeTrackingUpdateTime + 1));
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime - 1, TimeTrackingUpdateTime + 1));
            Assert.That(lastParamDict["posX"], Is.EqualTo(1));
            Assert.That(lastParamDict["posZ"], Is.EqualTo(1));
            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame20s);

            // Switching to the car actor starts its own counter. The position moves so the next
            // report must carry the new coordinates.
            gameplayTrackingManager.ActiveActor(new CarPlayerActor());
            gameplayTrackingManager.PlayerPosition(new Vector3(100500, 0, 20030));
            yield return new WaitForSeconds(TimeTrackingUpdateTime);

            // DefaultTime may be 44 to 91 depending on how the switch is counted. The overall time
            // must be near 90, and CarTime falls between 1 and 46.
            Assert.That(lastParamDict["DefaultTime"], Is.InRange(TimeTrackingUpdateTime - 1, TimeTrackingUpdateTime * 2 + 1));
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime * 2 - 1, TimeTrackingUpdateTime * 2 + 1));
            Assert.That(lastParamDict["CarTime"], Is.InRange(1, TimeTrackingUpdateTime + 1));
            Assert.That(lastParamDict["posX"], Is.EqualTo(100500));
            Assert.That(lastParamDict["posZ"], Is.EqualTo(20030));

            // The total now reaches about 139.5 game seconds, past both the 60-second and the
            // 120-second milestones.
            yield return new WaitForSeconds(TimeTrackingUpdateTime);
            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame1m);
            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame2m);
        }

        [UnityTest]
        [Timeout(1000 * 250)]
        public IEnumerator Timed_event()
        {
            yield return MockLoadPrefsAndSceanLoad(0);
            gameplayTrackingManager.ActiveActor(new DefaultPlayerActor());
            Time.timeScale = 100f;

            yield return new WaitForSeconds(TimeTrackingUpdateTime);

            ((ITimedAnalyticManager)gameplayTrackingManager).SendEvent(AnalyticsEventType.Played10Seconds);
            // The capture hook is registered only on the two-argument overload, so this reads the
            // latest status report rather than the timed event's own dictionary.
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime - 1, TimeTrackingUpdateTime + 1));
            // Without a value argument, the manager is expected to pass string.Empty as the value.
            analyticsManager.Received().SendEventParams(AnalyticsEventType.Played10Seconds, string.Empty, Arg.Any<IDictionary<string, object>>());
            
            yield return new WaitForSeconds(TimeTrackingUpdateTime);

            ((ITimedAnalyticManager)gameplayTrackingManager).SendEvent(AnalyticsEventType.Played10Seconds, "blaValue");
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime*2 - 1, TimeTrackingUpdateTime*2 + 1));
            analyticsManager.Received().SendEventParams(AnalyticsEventType.Played10Seconds, "blaValue", Arg.Any<IDictionary<string, object>>());
        }

        [UnityTest]
        [Timeout(1000 * 170)]
        public IEnumerator TInGame_second_start_2m()
        {
            // The run starts from 61 saved seconds. After 67.5 more game seconds the total is
            // about 128, past two minutes. The 1-minute milestone must not fire again, while the
            // 20-second one is still expected.
            yield return MockLoadPrefsAndSceanLoad(61);
            Time.timeScale = 100f;

            yield return new WaitForSeconds(TimeTrackingUpdateTime * 1.5f);

            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame20s);
            analyticsManager.DidNotReceive().SendEvent(AnalyticsEventType.TimeInGame1m);
            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame2m);
            // The latest report comes 45 game seconds after start, giving 61 + 45 = 106. The next
            // report, at 90 game seconds, is not reached within 67.5.
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime + 61 - 1, TimeTrackingUpdateTime + 61 + 1));
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_5m()
        {
            yield return AssertTInGame(5, AnalyticsEventType.TimeInGame5m);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_10m()
        {
            yield return AssertTInGame(10, AnalyticsEventType.TimeInGame10m);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_15m()
        {
            yield return AssertTInGame(15, AnalyticsEventType.TimeInGame15m);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_30m()
        {
            yield return AssertTInGame(30, AnalyticsEventType.TimeInGame30m);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_1h()
        {
            yield return AssertTInGame(60, AnalyticsEventType.TimeInGame1h);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_8h()
        {
            yield return AssertTInGame(480, AnalyticsEventType.TimeInGame8h);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_24h()
        {
            yield return AssertTInGame(1440, AnalyticsEventType.TimeInGame24h);
        }

        [UnityTest]
        [Timeout(60 * 1000 * 3)]
        public IEnumerator TInGame_second_start_48h()
        {
            yield return AssertTInGame(2880, AnalyticsEventType.TimeInGame48h);
        }

        private IEnumerator AssertTInGame(int fromTimeMinute, AnalyticsEventType lastEventType)
        {
            // Stores one second short of the milestone, so it must fire during the run. For 5
            // minutes that is 299 saved seconds and a reported time of about 344.
            int totalTimeSaved = fromTimeMinute * 60 - 1;
            yield return MockLoadPrefsAndSceanLoad(totalTimeSaved);
            Time.timeScale = 100f;

            // Waiting 1.5 periods covers exactly one periodic report after the start.
            yield return new WaitForSeconds(TimeTrackingUpdateTime * 1.5f);

            analyticsManager.Received().SendEvent(AnalyticsEventType.TimeInGame20s);
            analyticsManager.Received().SendEvent(lastEventType);
            Assert.That(lastParamDict["time"], Is.InRange(TimeTrackingUpdateTime + totalTimeSaved - 1, TimeTrackingUpdateTime + totalTimeSaved + 1));
        }

        /// <summary>
        /// Each test calls this first. It creates fresh mocks, reassigns analyticsManager, loads
        /// the scene and then fetches the manager, so earlier tests' state does not carry over.
        /// </summary>
        private IEnumerator MockLoadPrefsAndSceanLoad(int totalTimeSaved, Dictionary<string, GameplayTrackingManager.ActorTrack> initialActorTracks = null)
        {
            var preferenceManager = TestUtils.Mock<IPreferenceManager>();
            var remoteConfigManager = TestUtils.Mock<IRemoteConfigManager>();
            var gameModeManager = TestUtils.Mock<IGameModeManager>();
            var loadSceneManager = TestUtils.Mock<ILoadSceneManager>();

            if (initialActorTracks == null)
            {
                initialActorTracks = new Dictionary<string, GameplayTrackingManager.ActorTrack>();
            }
            preferenceManager.LoadValue<int>("TotalPlayTime", Arg.Any<int>()).Returns(totalTimeSaved);
            // With no tracks given, an empty dictionary is returned, so no actor starts with saved
            // time.
            preferenceManager.LoadValue<Dictionary<string, GameplayTrackingManager.ActorTrack>>("ActorsTracks", Arg.Any<Dictionary<string, GameplayTrackingManager.ActorTrack>>()).Returns(initialActorTracks);
            gameModeManager.CurrentGameMode().Returns(GameModeType.AssaultMission);
            remoteConfigManager.GetLongValue(RemoteConfigParameterName.GameplayStatusUpdateTime).Returns(TimeTrackingUpdateTime);
            
            var loadSceneActions = new List<Action<SceneEventParametrs>>(); 
            // The scene manager is a mock and dispatches nothing. Every LoadSceneEvent listener
            // registered during loading is recorded here so it can be invoked by hand.
            loadSceneManager.WhenForAnyArgs(localManager => localManager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), EventContextType.Scene)).Do(info => loadSceneActions.Add(info[0] as Action<SceneEventParametrs>));
            analyticsManager = TestUtils.Mock<IAnalyticsManager>();
            // Redirects every two-argument SendEventParams call into lastParamDict. The cast
            // assumes the manager passes a Dictionary<string, object>.
            analyticsManager.WhenForAnyArgs(localManager => localManager.SendEventParams(Arg.Any<AnalyticsEventType>(), Arg.Any<IDictionary<string, object>>())).Do(info => lastParamDict =(Dictionary<string, object>)info[1]);

            yield return LoadScene();

            // Fires each recorded listener with a Mission scene, as if a mission had just loaded.
            foreach (var loadAction in loadSceneActions)
            {
                loadAction(new SceneEventParametrs()
                {
                    SceneContainer = new SceneContainer()
                    {
                        SceneType = SceneType.Mission
                    }
                });
            }

            // Fetched after loading and the replayed event, so the tests act on the instance the
            // scene resolved.
            gameplayTrackingManager = context.GetBean<IGameplayTrackingManager>();
        }
    }
}
