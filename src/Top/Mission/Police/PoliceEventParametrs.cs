/*
 * Police event data: the current star count and whether the player is inside the search radius.
 */
namespace Brarorix.Top.Mission.Police
{
    public struct PoliceEventParametrs
    {
        public int CurrentStars;
        public bool PlayerInSearchRadius;
    }
}
