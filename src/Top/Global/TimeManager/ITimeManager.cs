/*
 * Clock contract: the current DateTime and the UTC Unix time in milliseconds as a double.
 */
using System;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.TimeManager
{
    public interface ITimeManager : IBean
    {
        DateTime GetCurrentDateTime();
        double GetCurrentUTCUnixMilliseconds();
    }
}
