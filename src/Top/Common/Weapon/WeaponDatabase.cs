/*
 * Adds an editor Create menu entry for a Database asset of WeaponInfo entries.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "WeaponDatabase", menuName = "Databases/WeaponDatabase", order = 0)]
    public class WeaponDatabase : Database<WeaponInfo>
    {
    }
}
