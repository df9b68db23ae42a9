/*
 * Pointer styles for tutorial hints; Default is zero and the rest step by hundreds, with no 200.
 */
namespace Brarorix.Top.Mission.Tutorial
{
    public enum TutorialPointerType
    {
        Default = 0,
        ForMove = 100,
        ForFight = 300,
        ForShoot = 400,
        ForDriving = 500
    }
}
