/*
 * Inspector-created asset that extends VehicleInfo with helicopter settings: mass, machine gun and
 * launcher weapon names, the animator for the player inside, and the blade sound name. Each value
 * has a read-only property.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    /// <summary>
    /// Adds a Create menu entry under Configs/Vehicles/Helicopters so designers can make these
    /// assets in the editor.
    /// </summary>
    [CreateAssetMenu(fileName = "HelicopterInfo", menuName = "Configs/Vehicles/Helicopters/Create helicopter info", order = 0)]
    public class HelicopterInfo : VehicleInfo
    {
        [SerializeField] private float mass;
        /// <summary>
        /// Defaults to an empty string, so an asset with no weapon picked gives "" rather than
        /// null.
        /// </summary>
        [SerializeField, SelectiveString("Weapon")] private string machineGunName = string.Empty;
        [SerializeField, SelectiveString("Weapon")] private string launcherGunName = string.Empty;
        [SerializeField] private RuntimeAnimatorController inVehiclePlayerAnimator;
        [SerializeField, SelectiveString("SoundTypes")] private string bladeSound;

        public float Mass
        {
            get { return mass; }
        }

        public RuntimeAnimatorController InVehiclePlayerAnimator
        {
            get { return inVehiclePlayerAnimator; }
        }

        public string BladeSound
        {
            get { return bladeSound; }
        }

        public string MachineGunWeaponName
        {
            get { return machineGunName; }
        }

        public string LauncherGunName
        {
            get { return launcherGunName; }
        }
    }
}
