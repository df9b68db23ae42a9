// Stand-in of the engine's player: SkyscraperCity's pedestrian road points (see LocationScene.cs):
// a one-way loop around the player's spawn and two guard posts.
using System.Collections.Generic;
using Brarorix.Top.Mission.RoadMapMaker;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class LocationScene
    {
        /// <summary>Corners of the walkers' loop, 40 to 127 m from the spawn, inside the sectors
        /// active around it, clear of the wall and the pool.</summary>
        public static readonly Vector3[] LoopCorners =
        {
            new Vector3(-40f, 0f, -40f), new Vector3(90f, 0f, -40f), new Vector3(90f, 0f, 90f), new Vector3(-40f, 0f, 90f)
        };

        /// <summary>Posts where a policeman may stand guard, 40 m or so from the spawn.</summary>
        public static readonly Vector3[] GuardPosts = { new Vector3(35f, 0f, -15f), new Vector3(-15f, 0f, 40f) };

        /// <summary>Points stand a little above the ground, so a spawn's free-space check does not
        /// take the ground for an obstacle.</summary>
        private static readonly Vector3 AboveGround = new Vector3(0f, 0.25f, 0f);

        /// <summary>The loop's points every 10 m, each linked to the next; the guard posts, linked to none.</summary>
        private static void BuildPedestrianRoads()
        {
            var roads = new GameObject("PedestrianRoads").transform;
            var loop = new List<UnityRoadPoint>();
            for (int side = 0; side < LoopCorners.Length; side++)
            {
                var from = LoopCorners[side];
                var to = LoopCorners[(side + 1) % LoopCorners.Length];
                int steps = Mathf.RoundToInt(Vector3.Distance(from, to) / 10f);
                for (int i = 0; i < steps; i++)
                {
                    loop.Add(RoadPoint("Walk" + loop.Count, roads, Vector3.Lerp(from, to, (float)i / steps)));
                }
            }
            for (int i = 0; i < loop.Count; i++)
            {
                loop[i].LinkedPoint.Add(loop[(i + 1) % loop.Count]);
            }

            foreach (var post in GuardPosts)
            {
                var guard = RoadPoint("Guard" + post, roads, post);
                guard.IsGuard = true;
                guard.NPCsTypes.Add("NPC/Police1Weak");
            }
        }

        private static UnityRoadPoint RoadPoint(string name, Transform parent, Vector3 position)
        {
            var point = Add<UnityRoadPoint>(name, parent);
            point.transform.position = position + AboveGround;
            return point;
        }
    }
}
