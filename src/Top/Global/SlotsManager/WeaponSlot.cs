/*
 * Weapon slots; 0100 is decimal 100 in C#, so the slots step by 100 from Fist at zero.
 */
namespace Brarorix.Top.Global.SlotsManager
{
    public enum WeaponSlot
    {
        Fist          = 0000,
        Melee         = 0100,
        Pistol        = 0200,
        Shotgun       = 0300,
        SubMachineGun = 0400,
        MachineGun    = 0500,
        Rifle         = 0600,
        Launcher      = 0700,
    }
}
