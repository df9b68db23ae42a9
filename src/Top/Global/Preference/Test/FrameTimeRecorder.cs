/*
 * Stores Time.deltaTime for every frame while recording is on, so a test can compare frame times
 * before and during some work. Recording starts in PostResolved. StartRecord clears the list, so a
 * list returned by StopRecord is emptied by the next StartRecord.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.Preference.Test
{
    public class FrameTimeRecorder : MonoBehaviour, IFrameTimeRecorder, IPostResolved
    {
        private List<float> framesTimeData = new List<float>();
        private bool isRecording;
        
        public void StartRecord()
        {
            // A repeated start keeps the frames already recorded instead of clearing them.
            if (isRecording)
            {
                return;
            }

            framesTimeData.Clear();
            isRecording = true;
        }

        public List<float> StopRecord()
        {
            if (!isRecording)
            {
                // Gives null rather than an empty list when no recording is running, so callers
                // must stop only after a start.
                return null;
            }

            isRecording = false;
            return framesTimeData;
        }

        public void PostResolved()
        {
            StartRecord();
        }

        private void Update()
        {
            if (!isRecording)
            {
                return;
            }
            
            framesTimeData.Add(Time.deltaTime);
        }
    }
}
