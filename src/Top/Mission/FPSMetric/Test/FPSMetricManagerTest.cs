/*
 * Play-mode test for a full metric run: mocks report no saved result and a fixed quality ID, and
 * capture the parameters sent with the FPS event. After loading, it expects the normal-FPS event,
 * an average of at least 20, the quality ID in the parameters, and the saved flag set to true.
 */
using NSubstitute;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Preference;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.FPSMetric.Test
{
	public class FPSMetricManagerTest : BaseLoadSceneForTest
	{
		protected override string SceneName => "FPSMetricTestScene";
		
		private Dictionary<string, object> lastParamDict;
		
		[UnityTest]
		public IEnumerator FPSMetric_Analytic_Send_Test()
		{
			var analyticsManager = TestUtils.Mock<IAnalyticsManager>();
			analyticsManager.WhenForAnyArgs(localManager => localManager.SendEventParams(Arg.Any<AnalyticsEventType>(),
				Arg.Any<Dictionary<string, object>>())).Do(info => lastParamDict = (Dictionary<string, object>) info[1]);
			
			var preferenceManager = TestUtils.Mock<IPreferenceManager>();
			// Returning false keeps PostResolved from disabling the manager as if a result were
			// already saved.
			preferenceManager.LoadValue(Arg.Any<string>(), Arg.Any<bool>()).ReturnsForAnyArgs(false);
			
			var qualityManager = TestUtils.Mock<IQualityManager>();
			qualityManager.GetCurrentQualityAnalyticId().Returns("qualityTest");
			
			yield return LoadScene();
			// This wait covers a full run only if the scene's serialized start time and test
			// interval fit inside 3 seconds.
			yield return new WaitForSeconds(3);
			
			analyticsManager.Received().SendEvent(AnalyticsEventType.FNormal20p);
			analyticsManager.Received().SendEventParams(AnalyticsEventType.FPS, Arg.Any<Dictionary<string, object>>());
			Assert.That(lastParamDict["average_fps"], Is.GreaterThanOrEqualTo(20));
			Assert.That(lastParamDict["quality"], Is.EqualTo("qualityTest"));
			analyticsManager.DidNotReceive().SendEvent(AnalyticsEventType.FNormal020);
			preferenceManager.Received().SaveValue(Arg.Any<string>(), Arg.Is(true));
		}
	}
}
