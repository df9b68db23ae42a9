/*
 * Tank-specific asset settings on top of VehicleInfo: sound names, the in-tank player animator,
 * speed limits, mass, dimensions, colour names, main gun weapon name and compression. Private
 * fields are exposed through read-only properties; the string arrays default to empty rather than
 * null.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
    [CreateAssetMenu(fileName = "TankInfo", menuName = "Configs/Vehicles/Special/Create tank info")]
    public class TankInfo : VehicleInfo
    {
        [HeaderAttribute("Sounds")]
        [SelectiveString("SoundTypes")]
        public string[] EngineGearSounds = new string[0];

        [SelectiveString("SoundTypes")]
        public string BrakeSound;
	
        [HeaderAttribute("Player Tank Animator")]
        [SerializeField] private RuntimeAnimatorController inTankPlayerAnimator = null;

        /// <summary>
        /// Two public limits with defaults 50 and 100; nothing in this class checks that the
        /// minimum stays below the maximum.
        /// </summary>
        [HeaderAttribute("Config for TankPlayerActor")]
        public float MinSpeedLimit = 50;
        public float MaxSpeedLimit = 100;

        [SerializeField, Tooltip("масса танка (Юнити килограмм)")]
        private float mass = 10000;
        [SerializeField, Tooltip("Габариты машины: X(ширина), Y(Высота), Z(Длина). Точка отсчета - пивот презентера машины")]
        private Vector3 dimensions = Vector3.one;
        [HeaderAttribute("Car Colors")]
        [SelectiveString("VehicleColorsName")]
        public string[] VehicleColors = new string[0];
        [SerializeField, SelectiveString("Weapon")]
        private string mainGunWeaponName = string.Empty;
        /// <summary>
        /// The Range attribute limits the value to 0..1 only in the inspector; a value set from
        /// code is not clamped.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        private float compression = 0.7f;

        public float Mass => mass;

        public Vector3 Dimensions => dimensions;

        public RuntimeAnimatorController InTankPlayerAnimator => inTankPlayerAnimator;

        public string MainGunWeaponName => mainGunWeaponName;

        public float Compression => compression;
    }
}
