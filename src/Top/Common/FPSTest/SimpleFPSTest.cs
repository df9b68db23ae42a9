/*
 * Play-mode FPS checks load the mission scene, feed steady horizontal input through
 * TestInputRaiser, let FPSCounter collect 30 samples, print its logs and assert on the spike count
 * and the drawdown ratio. Invoke_FPSTest adds load by spawning a vehicle, teleporting the player
 * and raising criminal events. Invoke_CPUFPSTest loads a load scene additively and makes the
 * camera render only that scene's object. LoadScene refreshes the injection context in single
 * mode, and the managers are pulled from that context. The two TearDown methods destroy root
 * objects and clear mocks after each test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.SpecialVehicle;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Top.Common.FPSTest
{
    public class SimpleFPSTest
    {
        private const string MissionSceneName = "Mission0";
        private const string CPULoadSceneName = "CPULoadTest";
        private const int NPCKillCount = 16;
        /// <summary>
        /// Compared with the lowest sample average in the Android-only check.
        /// </summary>
        private const int MinAvgFail = 58;

        /// <summary>
        /// Cached and reused by the once-per-second polling loops.
        /// </summary>
        private WaitForSeconds waitSecond = new WaitForSeconds(1);
        
        /// <summary>
        /// Set by LoadScene in single mode, and set directly in Invoke_CPUFPSTest, whose loads are
        /// additive.
        /// </summary>
        private InjectroContext context;
        
        /// <summary>
        /// Set only by OnLocationSceneLoaded; each method resets it before loading.
        /// </summary>
        private bool locationSceneLoaded;

        [UnityTest, Timeout(70000)]
        public IEnumerator Invoke_FPSTest()
        {
            locationSceneLoaded = false;
            yield return LoadScene(MissionSceneName, LoadSceneMode.Single);

            // The loop yields each frame until a sceneLoaded event raised after this subscription
            // sets the flag. The Timeout attribute caps the whole run at 70000 ms.
            SceneManager.sceneLoaded += OnLocationSceneLoaded;
            while (!locationSceneLoaded)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // The device must stay awake for the whole measurement; the previous value is put back
            // at the end.
            var savedSleepTimeout = Screen.sleepTimeout;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            var playerSpawn = GameObject.Find("FPSTestPlayerPosition").transform;
            var tankSpawn = GameObject.Find("FPSTestTankPosition").transform;
            
            Assert.That(playerSpawn != null, Is.EqualTo(true), "FPS test player position NOT found!");
            
            // These managers come from the context that the single-mode LoadScene above assigned.
            var inputManager = context.GetBean<IInputManager>();
            var policeManager = context.GetBean<IPoliceManager>();
            var playerManager = context.GetBean<IPlayerManager>();
            var specialVehicleManager = context.GetBean<ISpecialVehicleManager>();

            specialVehicleManager.SpawnSpecialVehicle("Vehicle/Special/Tank", tankSpawn);
            playerManager.TeleportPlayer(playerSpawn.position, playerSpawn.rotation);
            
            var fpsCounterObject = new GameObject();
            var fpsCounter = fpsCounterObject.AddComponent<FPSCounter>();
            var inputRaiserObject = new GameObject();
            var inputRaiser = inputRaiserObject.AddComponent<TestInputRaiser>();

            // These map to StartCounter as 30 samples, a target average of 45, a spike when any
            // frame is under 5 FPS or the average is under 30, and a drawdown for averages in the
            // range 30 to 44. A ratio of 0.2 allows at most 6 drawdown samples out of 30.
            var minimumAvgFPS = 45;
            var minimumDrawdownFPS = 30;
            var spikeFps = 5;
            var testTimeInterval = 30;
            var drawdownRatio = 0.2f;
            
            playerManager.FreezeHp(true);
            // Raises NPCKillCount (16) KillNPC criminal events with value 999 at the player's
            // current position before measuring starts.
            for (int i = 0; i < NPCKillCount; i++)
            {
                policeManager.PlayerCreateCriminal(Criminal.KillNPC, 999, playerManager.GetPlayerPosition());
            }

            inputRaiser.inputManager = inputManager;
            // From here on, TestInputRaiser sends a horizontal input of 0.12 every frame.
            inputRaiser.RaiseInputs = true;
            
            // Counting starts only after 10 s of real time, so the samples exclude the frames
            // right after setup.
            yield return new WaitForSecondsRealtime(10f);
            
            fpsCounter.StartCounter(testTimeInterval, minimumAvgFPS, spikeFps, minimumDrawdownFPS);

            // Polls once a second; FPSCounter sets IsTestFinished in its own Update after the last
            // sample.
            while (!fpsCounter.IsTestFinished)
            {
                yield return waitSecond;
            }

            inputRaiser.RaiseInputs = false;
            
            // The logs are printed before the asserts, so a failing run still shows every sample.
            fpsCounter.PrintFpsTestLog();
            fpsCounter.PrintDrawdownFpsTestLog();
            fpsCounter.PrintSpikeFpsTestLog();
            
            var qualityManager = context.GetBean<IQualityManager>();
            List<string> availableConfigs = qualityManager.GetAvailableConfigsName();
            int currentQualityConfigIndex = qualityManager.GetCurrentConfigIndex();
            // The config name is looked up by the current index in the list of available names.
            Debug.Log("Current Quality Config index: " + currentQualityConfigIndex + " - " + availableConfigs[currentQualityConfigIndex]);

            Assert.That(fpsCounter.SpikesFpsCount, Is.EqualTo(0), "Spikes detected");
            Assert.That(fpsCounter.DrawdownResultRatio, Is.LessThanOrEqualTo(drawdownRatio), "Too much drawdown ratio");
            if (Application.platform == RuntimePlatform.Android)
            {
                // On Android, finds the lowest average among all samples.
                var fpsTest = fpsCounter.GetTestFps;
                var minAvgFPS = int.MaxValue;
                for (var index = 0; index < fpsTest.Count; index++)
                {
                    if (minAvgFPS > fpsTest[index].Avg)
                        minAvgFPS = fpsTest[index].Avg;
                }

                Assert.That(minAvgFPS, Is.LessThan(MinAvgFail), "Too much MINAVG FPS");
            }
            
            Screen.sleepTimeout = savedSleepTimeout;
        }

        [Timeout(70000)]
        public IEnumerator Invoke_CPUFPSTest()
        {
            // Loads the load scene first and the mission scene second, both additively, so both
            // stay loaded together.
            locationSceneLoaded = false;
            // needed for standard starting app scene packed first in build settings 
            yield return LoadScene(CPULoadSceneName, LoadSceneMode.Additive);
            // Found before the mission scene loads, while the load scene's object is the one that
            // matches this name.
            var gpuLoadObject = GameObject.Find("GPULoad");
            yield return LoadScene(MissionSceneName, LoadSceneMode.Additive);
            
            SceneManager.sceneLoaded += OnLocationSceneLoaded;
            while (!locationSceneLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            // Additive loads do not refresh the context in LoadScene, so it is assigned here.
            context = SceneContext.Instance;
            var cameraManager = context.GetBean<CameraManager>();
            // The camera now renders only the layer of the GPULoad object. Parenting it to the
            // camera with zero local offset and rotation keeps it in front of the camera's view.
            cameraManager.UnityCamera.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(gpuLoadObject.layer));
            gpuLoadObject.transform.parent = cameraManager.UnityCamera.transform;
            gpuLoadObject.transform.localPosition = Vector3.zero;
            gpuLoadObject.transform.localRotation = Quaternion.identity;
            
            var savedSleepTimeout = Screen.sleepTimeout;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            var fpsCounterObject = new GameObject();
            var fpsCounter = fpsCounterObject.AddComponent<FPSCounter>();
            var inputRaiserObject = new GameObject();
            var inputRaiser = inputRaiserObject.AddComponent<TestInputRaiser>();

            // A drawdown ratio of 0 means any single sample with an average from 30 to 54 fails
            // the check.
            var minimumAvgFPS = 55;
            var minimumDrawdownFPS = 30;
            var spikeFps = 5;
            var testTimeInterval = 30;
            var drawdownRatio = 0f;

            var inputManager = context.GetBean<IInputManager>();
            inputRaiser.inputManager = inputManager;
            inputRaiser.RaiseInputs = true;
			
            // This variant waits 5 s of real time before counting.
            yield return new WaitForSecondsRealtime(5f);
            
            fpsCounter.StartCounter(testTimeInterval, minimumAvgFPS, spikeFps, minimumDrawdownFPS);

            while (!fpsCounter.IsTestFinished)
            {
                yield return waitSecond;
            }

            inputRaiser.RaiseInputs = false;

            fpsCounter.PrintFpsTestLog();
            fpsCounter.PrintDrawdownFpsTestLog();
            fpsCounter.PrintSpikeFpsTestLog();

            Assert.That(fpsCounter.SpikesFpsCount, Is.EqualTo(0), "Spikes detected");
            Assert.That(fpsCounter.DrawdownResultRatio, Is.LessThanOrEqualTo(drawdownRatio), "Too much drawdown ratio");
            
            Screen.sleepTimeout = savedSleepTimeout;
        }
        
        /// <summary>
        /// Destroys only root objects, because destroying a root also destroys its children.
        /// Children that come later in the array then compare equal to null and are skipped.
        /// FindObjectsOfType returns only active objects.
        /// </summary>
        [TearDown]
        public void DestroyEveryObject()
        {
            var allObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();
            var destroyedCount = 0;
            
            foreach (var go in allObjects)
            {
                if( go == null) continue;
                
                if (go.transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(go);
                    destroyedCount++;
                }
            }
            
            Debug.LogFormat("{0} objects destroyed", destroyedCount);
        }

        /// <summary>
        /// Polls isDone once per frame. Only in Single mode, where the new scene replaces the
        /// others, is the context reassigned from SceneContext.Instance.
        /// </summary>
        public IEnumerator LoadScene(string sceneName, LoadSceneMode loadingMode = LoadSceneMode.Single)
        {
            var loadSceneAsync = SceneManager.LoadSceneAsync(sceneName, loadingMode);

            while (!loadSceneAsync.isDone)
            {
                yield return null;
            }

            if (loadingMode == LoadSceneMode.Single)
            {
                context = SceneContext.Instance;
            }
        }
        
        [TearDown]
        public void ClearMocks()
        {
            Mocks.ClearMocks();  
        }

        /// <summary>
        /// Unsubscribes itself, so later loads do not fire it and the next subscription does not
        /// stack a second handler.
        /// </summary>
        private void OnLocationSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            locationSceneLoaded = true;
            SceneManager.sceneLoaded -= OnLocationSceneLoaded;
        }
    }
}
