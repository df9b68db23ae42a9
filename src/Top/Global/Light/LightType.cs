/*
 * Light groups with implicit values 0, 1 and 2, so reordering the members changes their numbers;
 * None is the default.
 */
namespace Brarorix.Top.Global.Light
{
    public enum LightType
    {
        None,
        Menu,
        Location
    }
}
