/*
 * Measures frame rate once per install and reports it. PostResolved skips everything if the saved
 * flag shows a past run. Update waits startTime seconds, starts the FPSCounter, and calls
 * TerminateMetric once the counter finishes; a tutorial-end event can also call TerminateMetric
 * early. TerminateMetric sends analytics, can pick a quality level from remote thresholds, and
 * then deactivates the manager and counter.
 */
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.FPSTest;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.FPSMetric
{
	[PostResolveDependency(typeof(IPreferenceManager), typeof(ILoadSceneManager))]
	[RequireComponent(typeof(FPSCounter))]
	[Singleton]
	public class FPSMetricManager : MonoBehaviour, IFPSMetricManager
	{
		private const string MetricSentKey = "FPSMetricPerformed";
		private const int LowFPSTreshold = 20;
		private const string AverageFpsParamName = "average_fps";
		private const string QualityParamName = "quality";

		[SerializeField] private bool sendFPSAnalytics = true;
		[SerializeField] private float startTime = 10f;
		[SerializeField] private int testTimeInterval = 30;

		[Inject] private IPreferenceManager preferenceManager;
		[Inject] private IAnalyticsManager analyticsManager;
		[Inject] private IQualityManager qualityManager;
		[Inject] private ITutorialManager tutorialManager;
		[Inject] private IRemoteConfigManager remoteConfigManager;

		private bool metricPerformed;
		private float timer;
		private FPSCounter fpsCounter;

		[SerializeField] private bool changeQualityOnFinish;
		[SerializeField] private bool stopAfterTutorialScenario;

		public void PostResolved()
		{
			fpsCounter = GetComponent<FPSCounter>();
			metricPerformed = preferenceManager.LoadValue(MetricSentKey, false);
			// A saved true shuts the whole game object off, so Update never runs and no tutorial
			// listener is added.
			if (metricPerformed)
			{
				DisableManager();
			} else if (stopAfterTutorialScenario)
			{
				tutorialManager.AddListener<TutorialScenarioEndEvent>(OnEndTutorialScenario);
			}
		}

		private void DisableManager()
		{
			gameObject.SetActive(false);
			enabled = false;
			fpsCounter.enabled = false;
		}

		private void Update()
		{
			if (metricPerformed)
			{
				return;
			}

			timer += Time.deltaTime;

			// The finished check comes first so a completed test is not restarted; the counter
			// starts only once, when it is not yet running.
			if (timer > startTime && fpsCounter.IsTestFinished)
			{
				TerminateMetric();
			}
			else if (timer > startTime && !fpsCounter.IsTestStarted)
			{
				StartMetric();
			}
		}

		private void StartMetric()
		{
			var oneSecondTestLength = 45;

			var drowdownCheckLength = 30;
			var spikeCheckLength = 5;
			fpsCounter.StartCounter(testTimeInterval, oneSecondTestLength, spikeCheckLength, drowdownCheckLength);
		}

		private void TerminateMetric()
		{
			var fpsToSend = fpsCounter.GetAverageFPS();

			if (Debug.isDebugBuild)
			{
				fpsCounter.PrintFpsTestLog();
				fpsCounter.PrintDrawdownFpsTestLog();
				fpsCounter.PrintSpikeFpsTestLog();
				Debug.Log("FPS to send: " + fpsToSend);
			}

			// The saved flag is written only inside this branch, so with sendFPSAnalytics off the
			// measurement runs again on the next launch.
			if (sendFPSAnalytics)
			{
				if (fpsToSend >= LowFPSTreshold)
				{
					analyticsManager.SendEvent(AnalyticsEventType.FNormal20p);
				}
				else
				{
					analyticsManager.SendEvent(AnalyticsEventType.FNormal020);
				}

				analyticsManager.SendEventParams(AnalyticsEventType.FPS,
					new Dictionary<string, object>()
					{
						{ AverageFpsParamName, fpsToSend},
						{ QualityParamName, qualityManager.GetCurrentQualityAnalyticId()}
					});
				preferenceManager.SaveValue(MetricSentKey, true);
			}
			// Thresholds are checked from highest to lowest with strict greater-than, so an
			// average exactly equal to a threshold falls to the next level down.
			if (changeQualityOnFinish)
			{
				if (fpsToSend > remoteConfigManager.GetDoubleValue(RemoteConfigParameterName.UltraQualityFPSThreshold))
				{
					qualityManager.SetConfig(QualityOption.Ultra);
				}
				else if (fpsToSend > remoteConfigManager.GetDoubleValue(RemoteConfigParameterName.HighQualityFPSThreshold))
				{
					qualityManager.SetConfig(QualityOption.High);
				}
				else if (fpsToSend > remoteConfigManager.GetDoubleValue(RemoteConfigParameterName.MediumQualityFPSThreshold))
				{
					qualityManager.SetConfig(QualityOption.Medium);
				}
				else
				{
					qualityManager.SetConfig(QualityOption.Low);
				}
			}

			metricPerformed = true;
			DisableManager();
		}

		private void OnEndTutorialScenario(TutorialEventParametrs endEvent)
		{
			// After a normal finish, DisableManager has cleared enabled, so this does not
			// terminate a second time; the listener is removed either way.
			if (enabled)
			{
				TerminateMetric();
			}
			tutorialManager.RemoveListener<TutorialScenarioEndEvent>(OnEndTutorialScenario);
		}
	}
}
