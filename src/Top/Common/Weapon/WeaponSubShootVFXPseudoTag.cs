/*
 * Empty marker component that code can look up by type to find a sub-shot VFX object.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class WeaponSubShootVFXPseudoTag : MonoBehaviour
    {
    }
}
