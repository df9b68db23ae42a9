/*
 * Key string for the tutorial-passed flag; its value adds a Key suffix.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class TutorialKeysContainer
    {
        public const string TutorialIsPassed = "TutorialIsPassedKey";
    }
}
