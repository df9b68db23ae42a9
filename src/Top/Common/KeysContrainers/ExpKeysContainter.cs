/*
 * Key string for the player's experience value.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class ExpKeysContainter
    {
        public const string PlayerExperienceKey = "PlayerExperience";
    }
}
