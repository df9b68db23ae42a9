/*
 * ScriptableObject asset, created from the Databases menu, storing PedestrianSpawnSet entries
 * through the generic Database base.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    [CreateAssetMenu(fileName = "PedestrianSpawnSetDatabase", menuName = "Databases/PedestrianSpawnSetDatabase", order = 0)]
    public class PedestrianSpawnSetDatabase : Database<PedestrianSpawnSet>
    { }
}
