/*
 * Scene component holding the WeaponInfo that the test inventory substitute returns.
 */
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.Player.Test
{
    public class PlayerTestDataContainer : MonoBehaviour
    {
        public WeaponInfo WeaponInfo;
    }
}
