/*
 * Empty marker component that code can look up by type to find a weapon's muzzle object.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class WeaponMuzzlePseudoTag : MonoBehaviour
    {
    }
}
