/*
 * Flag bits for visual debug groups; each value is a distinct power of two, so groups combine,
 * e.g. Camera | CameraFocus is 1 + 512 = 513.
 */
using System;

namespace Brarorix.Top.Common.VisualDebug
{
    [Flags]
    public enum DebugGroup
    {
        Camera = 1,
        PlayerShooting = 1 << 1,
        NPCShooting = 1 <<2,
        ExplosionOverlap = 1 << 3,
        ExplosionHideCheck = 1 << 4,
        ExplosionHittedObjects = 1 << 5,
        NPCPathes = 1 << 6,
        NPCVisionCheck = 1 << 7,
        CheckBlockedCarDoor = 1 << 8,
        CameraFocus = 1 << 9
    }
}
