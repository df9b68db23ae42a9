/*
 * Records every frame's unscaled time into a 60-slot ring buffer and, once a test is started,
 * turns each full pass of the buffer into one summary sample holding the minimum, average and
 * maximum FPS plus the average and slowest frame time. Each sample goes into the list of all
 * samples, into a drawdown list when its average is below the target but at or above the floor,
 * and into a spike list when its minimum is below the spike limit or its average is below the
 * floor. StartCounter must be called first. The test ends after the requested number of samples,
 * which sets IsTestFinished; the print methods and the ratio property then read the lists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Common.FPSTest
{
    public class FPSCounter : MonoBehaviour
    {

        private const int FrameRange = 60;
        private const int MsInSecond = 1000;
        
        public bool IsTestStarted { get { return testStarted; } }
        public bool IsTestFinished { get; private set; }
        public int SpikesFpsCount { get { return testSpikeFps.Count; } }
        /// <summary>
        /// Fraction of samples that were drawdowns; for example, 6 of 30 gives 0.2. With no
        /// samples, the float division yields NaN rather than throwing.
        /// </summary>
        public float DrawdownResultRatio { get { return (float)testDrawdownFps.Count / (float)testFps.Count; } }
        /// <summary>
        /// Returns the live list itself, so callers see later additions.
        /// </summary>
        internal List<Fps> GetTestFps { get { return testFps; } }

        private readonly List<Fps> testFps = new List<Fps>(100);
        private readonly List<Fps> testSpikeFps = new List<Fps>(100);
        private readonly List<Fps> testDrawdownFps = new List<Fps>(100);

        private int minAvgFPS;
        private int minMinFPS;
        private int intervalCount;
        private float startedTime;
        private float checkTime;
        /// <summary>
        /// The default of 30 applies only until StartCounter replaces it.
        /// </summary>
        private int drawdownMin = 30;
        
        /// <summary>
        /// One summary of a 60-frame window. LogTime is in real-time seconds since StartCounter,
        /// and the two Ms fields are in milliseconds.
        /// </summary>
        internal struct Fps
        {
            internal float LogTime;
            internal int Max;
            internal int Avg;
            internal int Min;
            internal float AvrMs;
            internal float SlowMs;
        }

        private float[] frameTimeBuffer;
        private float deltaTime;
        private int frameBufferIndex;
        
        private bool testStarted;

        /// <summary>
        /// intervalCount is the number of 60-frame samples to take. The ring buffer is not reset
        /// here, so the first sample can include frames recorded before this call.
        /// </summary>
        public void StartCounter(int intervalCount, int minAvgFPS, int minMinFPS, int drawdownMin)
        {
            testFps.Clear();
            testSpikeFps.Clear();
            testDrawdownFps.Clear();
            this.minAvgFPS = minAvgFPS;
            this.minMinFPS = minMinFPS;
            this.intervalCount = intervalCount;
            startedTime = Time.realtimeSinceStartup;
            IsTestFinished = false;
            testStarted = true;
            this.drawdownMin = drawdownMin;
        }

        public void PrintFpsTestLog()
        {
            Debug.Log("\nFPS LOG-----------------------------------");
            OutputToLogFps(testFps);
        }
        
        public void PrintDrawdownFpsTestLog()
        {
            Debug.Log("\nDRAWDOWN LOG-----------------------------------");
            OutputToLogFps(testDrawdownFps);
        }

        public void PrintSpikeFpsTestLog()
        {
            Debug.Log("\nSPIKES and FAILS FPS LOG-----------------------------------");
            OutputToLogFps(testSpikeFps);
        }

        /// <summary>
        /// Integer mean of the sample averages, truncated. With no samples, the integer division
        /// throws DivideByZeroException.
        /// </summary>
        public int GetAverageFPS()
        {
            int sum = 0;

            for (int i = 0; i < testFps.Count; i++)
            {
                sum += testFps[i].Avg;
            }
            return sum / testFps.Count;
        }

        private void OutputToLogFps(List<Fps> fpsLogList)
        {
            for (int i = 0; i < fpsLogList.Count; i++)
            {
                var fps = fpsLogList[i];
                Debug.LogFormat("TimeLog: {0}; FPS[ MIN: {1} ({4:F1}ms) AVG: {2} ({5:F1}ms) MAX: {3} ]", fps.LogTime, fps.Min, fps.Avg, fps.Max, fps.SlowMs, fps.AvrMs);
            }
        }

        /// <summary>
        /// The buffer fills on every frame, whether or not a test runs, and is created lazily on
        /// first use.
        /// </summary>
        private void Update()
        {
            deltaTime = Time.unscaledDeltaTime;

            if (frameTimeBuffer == null || frameTimeBuffer.Length != FrameRange)
            {
                InitializeBuffer();
            }
            UpdateBuffer();

            if (testStarted) TestProcess();
        }

        private void InitializeBuffer()
        {
            frameTimeBuffer = new float[FrameRange];
            frameBufferIndex = 0;
        }

        private void UpdateBuffer()
        {
            // After the write the index wraps, so an index of 0 here means slot 59 was just filled
            // and the whole buffer holds fresh frames.
            frameTimeBuffer[frameBufferIndex++] = deltaTime;
            if (frameBufferIndex >= FrameRange)
            {
                frameBufferIndex = 0;
            }
        }

        private Fps CalculateFPS()
        {
            int sumFPS = 0;
            float sumMS = 0;
            int maxFPS = 0;
            float maxMS = 0;
            int minFPS = int.MaxValue;

            for (int i = 0; i < FrameRange; i++)
            {
                sumMS += frameTimeBuffer[i];

                // Per-frame FPS is truncated. For example, 0.018 s gives 55.55, which becomes 55.
                int currentFPS = (int) (1f / frameTimeBuffer[i]);
                sumFPS += currentFPS;

                if (currentFPS > maxFPS)
                {
                    maxFPS = currentFPS;
                }

                if (currentFPS < minFPS)
                {
                    minFPS = currentFPS;
                }

                if (frameTimeBuffer[i] > maxMS)
                {
                    maxMS = frameTimeBuffer[i];
                }
            }
            
            // Avg is the mean of the truncated per-frame FPS values, not 60 divided by the summed
            // time. SlowMs is the longest frame, so 0.05 s becomes 50 ms.
            return new Fps()
            {
                Max = maxFPS,
                Avg = (int) (sumFPS / (float) FrameRange),
                Min = minFPS,
                SlowMs = maxMS * MsInSecond,
                AvrMs = sumMS / FrameRange * MsInSecond,
            };
        }

        /// <summary>
        /// A sample is taken only when UpdateBuffer has just wrapped, which is once every 60
        /// frames; 30 intervals therefore take about 1800 frames. After the last sample, the next
        /// Update marks the test finished.
        /// </summary>
        private void TestProcess()
        {
            if (intervalCount > 0)
            {
                var logTime = Time.realtimeSinceStartup - startedTime;

                if (frameBufferIndex == 0)
                {
                    intervalCount--;
                    var fps = CalculateFPS();
                    fps.LogTime = logTime;
                    
                    // With a target of 45 and a floor of 30, an average of 40 counts as a
                    // drawdown, while an average of 25 skips this list and counts as a spike
                    // below.
                    if (fps.Avg < minAvgFPS && fps.Avg >= drawdownMin)
                    {
                        testDrawdownFps.Add(fps);
                    }

                    // A sample can land in both lists when its average is in the drawdown range
                    // and its minimum is below minMinFPS.
                    if (fps.Min < minMinFPS || fps.Avg < drawdownMin)
                    {
                        testSpikeFps.Add(fps);
                    }

                    testFps.Add(fps);
                }
            }
            else
            {
                testStarted = false;
                IsTestFinished = true;
            }
        }
    }
}
