/*
 * Effect kinds with explicit values, so adding members elsewhere leaves the existing ints
 * unchanged.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public enum CameraEffect
    {
        None = 0,
        Hit = 100,
        Run = 200
    }
}
