/*
 * Holds the scene's intersections, which the intersection manager finds and loads when a Location
 * scene loads.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.StreetSignals
{
    public class StreetIntersectionContainer : MonoBehaviour
    {
        public StreetIntersection[] Intersections;
    }
}
