/*
 * Asset type holding a Database of NPCWeaponInfo entries, created from the Databases menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "NPCWeaponDatabase", menuName = "Databases/NPCWeaponDatabase", order = 0)]
    public class NPCWeaponDatabase : Database<NPCWeaponInfo>
    {
    }
}
