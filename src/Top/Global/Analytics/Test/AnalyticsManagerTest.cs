/*
 * Play-mode tests that load a scene and read AnalyticsManager's output from
 * DummyAnalyticsAdapter's static log. The first three tests send events directly and check the
 * logged text. The retention tests first mock the preferences and the clock with a first-open
 * date, the current time and the last reported retention day. They then load the scene and check
 * which retention events were logged and which day was saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NSubstitute;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.TimeManager;
using NUnit.Framework;
using Assert = NUnit.Framework.Assert;
using Is = NUnit.Framework.Is;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.Analytics.Test
{
    public class AnalyticsManagerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// LoadScene loads this scene, which supplies the analytics manager under test.
        /// </summary>
        protected override string SceneName => "AnalyticsTestScene";

        [UnityTest]
        public IEnumerator Dummy_unreliable_analytics_works()
        {
            yield return LoadScene();

            var analyticsManager = context.GetBean<AnalyticsManager>();

            // The log is static, so it is cleared here; otherwise events from scene startup would
            // break the count of one.
            DummyAnalyticsAdapter.ResetLog();
            analyticsManager.SendEvent(AnalyticsEventType.Played10Seconds);

            Assert.That(DummyAnalyticsAdapter.LogList.Count, Is.EqualTo(1));
            // The logged line has the form "gm, Played, 10sec", with any value appended directly
            // after the last part.
            Assert.Contains("DummyAnalyticsAdapter: gm, Played, 10sec", DummyAnalyticsAdapter.LogList);
        }

        [UnityTest]
        public IEnumerator Dummy_analytics_with_params()
        {
            yield return LoadScene();

            var analyticsManager = context.GetBean<AnalyticsManager>();

            DummyAnalyticsAdapter.ResetLog();
            analyticsManager.SendEventParams(AnalyticsEventType.Played10Seconds, "value", new Dictionary<string, object>{{"xxx", 5}, {"yyy", "123"}, {"zzz", 1.0f}});

            Assert.That(DummyAnalyticsAdapter.LogList.Count, Is.EqualTo(1));
            // Each parameter is added as "key = value" plus a newline after the value, and 1.0f is
            // printed as 1.
            Assert.Contains("DummyAnalyticsAdapter: gm, Played, 10secvalue\nxxx = 5\nyyy = 123\nzzz = 1\n", DummyAnalyticsAdapter.LogList);
        }

        [UnityTest]
        public IEnumerator Dummy_unreliable_analytics_with_value()
        {
            yield return LoadScene();
            
            var analyticsManager = context.GetBean<AnalyticsManager>();
        
            DummyAnalyticsAdapter.ResetLog();
            analyticsManager.SendEvent(AnalyticsEventType.Played10Seconds, "xxx");
        
            Assert.That(DummyAnalyticsAdapter.LogList.Count, Is.EqualTo(1));
            Assert.Contains("DummyAnalyticsAdapter: gm, Played, 10secxxx", DummyAnalyticsAdapter.LogList);
        }

        [UnityTest]
        public IEnumerator Retention_event_test_day0()
        {
            // A first-ever start (no day saved, 0 hours) must log day0, save day 0, and set
            // top_open_time from the mocked 100500 milliseconds.
            var preferenceManager = MocksForRetentionTest(0, -1);
            
            yield return LoadScene();

            // Received checks that SaveValue was called with exactly this key and value.
            preferenceManager.Received().SaveValue("RetentionDaySent", 0);

            // Is.Unique fails if any event is logged twice during startup.
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Unique);
            Assert.Contains("DummyAnalyticsAdapter: gm, Session, Start", DummyAnalyticsAdapter.LogList);
            Assert.Contains("DummyAnalyticsAdapter: rt, Retention, day0", DummyAnalyticsAdapter.LogList);
            Assert.Contains("DummyAnalyticsAdapter: SetUserProperty top_open_time = 100500", DummyAnalyticsAdapter.LogList);
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, userReturn"));
        }
        
        [UnityTest]
        public IEnumerator Retention_event_test_day0_second_start()
        {
            // One hour later with day 0 already saved, no retention event or user property is sent
            // again.
            MocksForRetentionTest(1, 0);
            
            yield return LoadScene();

            Assert.That(DummyAnalyticsAdapter.LogList, Is.Unique);
            Assert.Contains("DummyAnalyticsAdapter: gm, Session, Start", DummyAnalyticsAdapter.LogList);
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, day0"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, userReturn"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: SetUserProperty top_open_time = 100500"));
        }        
        
        [UnityTest]
        public IEnumerator Retention_event_test_day2_second_start()
        {
            // 50 hours is past 2 full days, and day 2 is already saved, so nothing is saved or
            // logged for retention.
            var preferenceManager = MocksForRetentionTest(50, 2);
            
            yield return LoadScene();

            // Arg.Any makes this fail on a save of any day number.
            preferenceManager.DidNotReceive().SaveValue("RetentionDaySent", Arg.Any<int>());

            Assert.That(DummyAnalyticsAdapter.LogList, Is.Unique);
            Assert.Contains("DummyAnalyticsAdapter: gm, Session, Start", DummyAnalyticsAdapter.LogList);
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, day0"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, day1"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, userReturn"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: SetUserProperty top_open_time = 100500"));
        }
        
        [UnityTest]
        public IEnumerator Retention_event_test_day2()
        {
            // At 50 hours with day 1 saved, the saved day moves to 2 and only userReturn is
            // logged, with no day0 or day1.
            var preferenceManager = MocksForRetentionTest(50, 1);
            
            yield return LoadScene();

            preferenceManager.Received().SaveValue("RetentionDaySent", 2);

            Assert.That(DummyAnalyticsAdapter.LogList, Is.Unique);
            Assert.Contains("DummyAnalyticsAdapter: gm, Session, Start", DummyAnalyticsAdapter.LogList);
            Assert.Contains("DummyAnalyticsAdapter: rt, Retention, userReturn", DummyAnalyticsAdapter.LogList);
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, day0"));
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Not.Contain("DummyAnalyticsAdapter: rt, Retention, day1"));
        }
        
        [UnityTest]
        public IEnumerator Retention_event_test_day1()
        {
            // With day 0 saved, 25 hours later must log day1 and userReturn.
            yield return AssertRetention(0, 1, "day1");
        }        
        
        [UnityTest]
        public IEnumerator Retention_event_test_day7()
        {
            yield return AssertRetention(2, 7, "day7");
        }      
        
        [UnityTest]
        public IEnumerator Retention_event_test_day30()
        {
            yield return AssertRetention(2, 30, "day30");
        }

        private IEnumerator AssertRetention(int retentionDaySaved, int retentionExpected, string retentionPostfix)
        {
            // 24 times n plus 1 hours is just past n full days; for day7 that is 169 hours after
            // the first open.
            var preferenceManager = MocksForRetentionTest(24 * retentionExpected + 1, retentionDaySaved);
            
            yield return LoadScene();
            
            preferenceManager.Received().SaveValue("RetentionDaySent", retentionExpected);
            
            Assert.That(DummyAnalyticsAdapter.LogList, Is.Unique);
            Assert.Contains("DummyAnalyticsAdapter: gm, Session, Start", DummyAnalyticsAdapter.LogList);
            Assert.Contains($"DummyAnalyticsAdapter: rt, Retention, {retentionPostfix}", DummyAnalyticsAdapter.LogList);
            Assert.Contains("DummyAnalyticsAdapter: rt, Retention, userReturn", DummyAnalyticsAdapter.LogList);
        }

        /// <summary>
        /// Returns the preference mock so each test can check which retention day was saved.
        /// </summary>
        private static IPreferenceManager MocksForRetentionTest(int hoursSinceFirstStart, int prevDayReturned)
        {
            var preferenceManager = TestUtils.Mock<IPreferenceManager>();

            var dateInitialStart = new DateTime(2010, 1, 1);
            var dateToSetNow = dateInitialStart.AddHours(hoursSinceFirstStart);
            var timeManager = TestUtils.Mock<ITimeManager>();
            
            timeManager.GetCurrentDateTime().Returns(dateToSetNow);
            // This fixed value is the one the day0 test expects as top_open_time.
            timeManager.GetCurrentUTCUnixMilliseconds().Returns(100500); 
            
            // It equals dateInitialStart, so the time since first open is exactly
            // hoursSinceFirstStart.
            var firstOpenTime = new DateTime(2010, 1, 1);
            
            // Arg.Any returns the first-open date whatever default the caller passes.
            preferenceManager.LoadValue("FirstOpenDateTime", Arg.Any<DateTime>()).Returns(firstOpenTime);
            preferenceManager.LoadValue("RetentionDaySent", Arg.Any<int>()).Returns(prevDayReturned);

            // The log is cleared before the scene loads so the assertions see only startup events.
            DummyAnalyticsAdapter.ResetLog();

            return preferenceManager;
        }
    }
}
