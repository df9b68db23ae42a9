/*
 * Frame time contract: call StartRecord, then StopRecord to get the recorded floats.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.Preference.Test
{
    public interface IFrameTimeRecorder : IBean
    {
        void StartRecord();

        List<float> StopRecord();
    }
}
