/*
 * Play-mode tests for the IAP manager. Main-thread work runs synchronously and saved purchase data
 * is stubbed with in-memory values. After the scene loads and a two-second wait, the tests check
 * the PayingUser analytics event and which in-app items each tab lists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.RemoteConfig;
using NSubstitute;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.Preference;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.IAP.Test
{
    public class IAPManagerTest : Injectro.Test.Integration.BaseLoadSceneForTest
    {
        protected override string SceneName { get => "IAPManagerTestScene"; }

        private static void MockMainThreadExecutor()
        {
            // Makes Run invoke its action immediately on the calling thread, so callbacks finish
            // before the assertions run.
            TestUtils.Mock<IMainThreadExecutor>().When(executor => executor.Run(Arg.Any<System.Action>())).Do(info => info.Arg<System.Action>().Invoke());
        }

        /// <summary>
        /// Returns empty purchase and expiry data, so the manager behaves as if nothing was ever
        /// bought.
        /// </summary>
        private static IPreferenceManager MockPreferenceManager()
        {
            var preferenceManager = TestUtils.Mock<IPreferenceManager>();
            preferenceManager.LoadValue("PurchasedIAPs", Arg.Any<List<string>>()).Returns(new List<string>());
            preferenceManager.LoadValue("TimedIAPsExpireTime", Arg.Any<Dictionary<string, System.DateTime>>()).Returns(new Dictionary<string, System.DateTime>());

            return preferenceManager;
        }

        [UnityTest]
        public IEnumerator AlreadyBoughtOnTimeOffersDoesntShow()
        {
            // Lets error logs produced during loading pass without failing the test.
            LogAssert.ignoreFailingMessages = true;

            MockMainThreadExecutor();

            var preferenceManager = TestUtils.Mock<IPreferenceManager>();
            preferenceManager.LoadValue("TimedIAPsExpireTime", Arg.Any<Dictionary<string, System.DateTime>>()).Returns(new Dictionary<string, System.DateTime>());
            // Marks "Credits" as already purchased. The manager should then report a paying user
            // and hide that offer from the Credits tab.
            preferenceManager.LoadValue("PurchasedIAPs", Arg.Any<List<string>>()).Returns(new List<string> { "Credits" });

            var analyticsManager = TestUtils.Mock<IAnalyticsManager>();

            yield return LoadScene();

            // Gives the manager time to finish loading before the assertions.
            yield return new UnityEngine.WaitForSeconds(2f);

            analyticsManager.Received().SendEvent(AnalyticsEventType.PayingUser);
            Assert.AreEqual(context.GetBean<IIAPManager>().GetInAppsOfType(IAPViewTab.Credits).Count, 0);
        }

        [UnityTest]
        public IEnumerator GetInAppListWorks()
        {
            MockMainThreadExecutor();
            MockPreferenceManager();
            var analyticsManager = TestUtils.Mock<IAnalyticsManager>();

            yield return LoadScene();

            yield return new UnityEngine.WaitForSeconds(2f);

            // With no saved purchases, the PayingUser event must not be sent, and each tab lists
            // exactly one item.
            analyticsManager.DidNotReceive().SendEvent(AnalyticsEventType.PayingUser);
            var iapManager = context.GetBean<IIAPManager>();
            var creditsList = iapManager.GetInAppsOfType(IAPViewTab.Credits);
            Assert.AreEqual(creditsList.Count, 1);
            Assert.AreEqual(creditsList[0].Id, "Credits");
            var gemsList = iapManager.GetInAppsOfType(IAPViewTab.Gems);
            Assert.AreEqual(gemsList.Count, 1);
            Assert.AreEqual(gemsList[0].Id, "Gems");
        }
    }
}
