/*
 * Four wait kinds numbered 0 to 3. None is the default value.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public enum Wait
    {
        None,
        Seconds,
        Frames,
        FixUpdate
    }
}
