// Stand-in of the engine's player: SkyscraperCity's roads for vehicles (see LocationScene.cs): a
// one-way loop of vehicle road points north-east of the spawn (its far side outside the sectors
// active there), and the crossing on it with its traffic lights.
using System.Collections.Generic;
using Brarorix.Top.Mission.RoadMapMaker;
using Brarorix.Top.Mission.StreetSignals;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class LocationScene
    {
        /// <summary>The loop's points, in driving order (east, north, west, south); the last links to
        /// the first. Cars spawn on three of them.</summary>
        public static readonly Vector3[] CarRoad =
        {
            new Vector3(20f, 0f, 50f), new Vector3(40f, 0f, 50f), new Vector3(60f, 0f, 50f), new Vector3(75f, 0f, 50f),
            new Vector3(75f, 0f, 75f), new Vector3(75f, 0f, 130f), new Vector3(45f, 0f, 130f), new Vector3(20f, 0f, 130f),
            new Vector3(20f, 0f, 75f)
        };

        public static readonly int[] CarSpawners = { 0, 4, 8 };

        /// <summary>The crossing on the loop's eastbound road, between its second and third points.</summary>
        public static readonly Vector3 Crossing = new Vector3(50f, 0f, 50f);

        private static void BuildCarRoads()
        {
            var roads = Add<RoadMapMaker>("CarRoads");
            var points = new List<UnityRoadPoint>();
            for (int i = 0; i < CarRoad.Length; i++)
            {
                var point = Add<UnityRoadPoint>("CarRoadPoint" + i, roads.transform);
                point.transform.position = CarRoad[i];
                point.transform.rotation = Quaternion.LookRotation(CarRoad[(i + 1) % CarRoad.Length] - CarRoad[i]);
                point.IsVehical = true;
                point.Spawner = System.Array.IndexOf(CarSpawners, i) >= 0;
                point.Parking = false;
                point.ReachRadius = 2.5f;
                points.Add(point);
            }
            for (int i = 0; i < points.Count; i++)
            {
                points[i].LinkedPoint.Add(points[(i + 1) % points.Count]);
            }

            BuildCrossing();
        }

        /// <summary>Two lanes: the loop's (blocked across its road just before the crossing) and the
        /// cross street's (blocked across it south of the loop). Each lane has a car light, and the
        /// loop's lane a pedestrian blocker on its crosswalk.</summary>
        private static void BuildCrossing()
        {
            var container = Add<StreetIntersectionContainer>("StreetIntersectionContainer");
            var crossing = Add<StreetIntersection>("Crossing", container.transform);
            crossing.transform.position = Crossing;
            crossing.intersection = StreetIntersection.IntersectionType.Multi;
            var loop = Lane("LoopLane", crossing.transform, new Vector3(-2f, 0f, 0f), new Vector3(0.4f, 1.5f, 8f));
            Set(loop, "pedestriansColliders", new List<Collider> { Blocker("CrosswalkBlocker", loop.transform, new Vector3(2f, 0f, 5f), new Vector3(4f, 1.5f, 0.4f)) });
            var cross = Lane("CrossLane", crossing.transform, new Vector3(0f, 0f, -7f), new Vector3(8f, 1.5f, 0.4f));
            Set(crossing, "lines", new List<StreetSignalLine> { loop, cross });
            container.Intersections = new[] { crossing };
        }

        private static StreetSignalLine Lane(string name, Transform crossing, Vector3 blockerOffset, Vector3 blockerSize)
        {
            var lane = Add<StreetSignalLine>(name, crossing);
            Set(lane, "carsColliders", new List<Collider> { Blocker(name + "CarBlocker", lane.transform, blockerOffset, blockerSize) });
            var light = Add<StreetSignalLights>(name + "CarLight", lane.transform);
            light.transform.localPosition = blockerOffset + new Vector3(0f, 3f, 0f);
            Set(lane, "carLights", new List<StreetSignalLights> { light });
            return lane;
        }

        /// <summary>A box standing on the road at the offset from the crossing.</summary>
        private static Collider Blocker(string name, Transform parent, Vector3 offset, Vector3 size)
        {
            var blocker = Add<BoxCollider>(name, parent);
            blocker.transform.position = parent.position + offset + new Vector3(0f, size.y * 0.5f, 0f);
            blocker.size = size;
            return blocker;
        }
    }
}
