/*
 * Serializable pair of colours for a vehicle's red and green channels.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Common.VehicleColors
{
    [Serializable]
    public struct VehiclePalette
    {
        public Color ColorRedChannel;
        public Color ColorGreenChannel;
    }
}
