/*
 * Database asset of PedestrianAnimationSetInfo entries, created from the Databases section of the
 * Unity Create menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    [CreateAssetMenu(fileName = "PedestrianAnimationSetDatabase", menuName = "Databases/PedestrianAnimationSetDatabase", order = 0)]
    public class PedestrianAnimationSetDatabase : Database<PedestrianAnimationSetInfo>
    {
    }
}
