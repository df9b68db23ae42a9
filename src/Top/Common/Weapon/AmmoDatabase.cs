/*
 * Asset type holding a Database of AmmoInfo entries, creatable from the Databases/AmmoDatabase
 * editor menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "AmmoDatabase", menuName = "Databases/AmmoDatabase", order = 0)]
    public class AmmoDatabase : Database<AmmoInfo>
    {
    }
}
