/*
 * Holds sound identifiers as const strings made of slash-separated paths grouped by category, such
 * as Ambient, Attack, Car, NPC, Hit, UI and Pickup. They fit the string type parameter of
 * ISoundManager.Play. Because they are const, each value is compiled into calling code, so
 * changing a string means rebuilding its callers.
 */
namespace Brarorix.Top.Global.Sound
{
    public static class SoundType
    {
        /// <summary>
        /// None is the literal text None, not null or empty, so code testing for it compares text
        /// and must treat null separately.
        /// </summary>
        public const string None = "None";

        /// <summary>
        /// Ambient sounds for the city, street, far city, two park variants and two ocean variants.
        /// </summary>
        public const string CityAmbient = "Ambient/City";
        public const string CityStreetAmbient = "Ambient/CityStreet";
        public const string FarCityAmbient = "Ambient/FarCity";
        public const string CityPark1Ambient = "Ambient/CityPark1";
        public const string CityPark2Ambient = "Ambient/CityPark2";
        public const string BeachAmbient = "Ambient/Beach";
        public const string Ocean1Ambient = "Ambient/Ocean1";
        public const string Ocean2Ambient = "Ambient/Ocean2";

        /// <summary>
        /// Weapon fire paths follow Attack, then the weapon, then the kind; rifles add a Single or
        /// Automatic level.
        /// </summary>
        public const string AttackLaserPistol = "Attack/Pistol/Laser";

        public const string AttackNormalPistol = "Attack/Pistol/Normal";

        public const string AttackShotgun = "Attack/Shotgun/Normal";

        public const string AttackLauncherGrenade = "Attack/Launcher/Grenade";
        public const string AttackLauncherRocket = "Attack/Launcher/Rocket";

        public const string AttackLaserRifleSingle = "Attack/Rifle/Laser/Single";

        public const string AttackNormalRifleSingle = "Attack/Rifle/Normal/Single";

        public const string AttackLaserRifleAutomatic = "Attack/Rifle/Laser/Automatic";

        /// <summary>
        /// Vehicle-mounted attacks also sit under Attack: the helicopter weapons and the aerostat
        /// rope shot.
        /// </summary>
        public const string AttackHelicopterMachineGun = "Attack/Helicopter/MachineGun";

        public const string AttackHelicopterLauncher = "Attack/Helicopter/Launcher";
        public const string ShootRope = "Attack/Aerostat/ShootRope";

        /// <summary>
        /// Melee has no kind level, and the fire explosion is filed under Attack/Explosion even
        /// though its constant name has no Attack prefix.
        /// </summary>
        public const string AttackMelee = "Attack/Melee";

        public const string FireExplosion = "Attack/Explosion/Fire";

        /// <summary>
        /// Engine paths are Car/Engine/Variant then a number, then a G number, with one Traffic
        /// entry per variant. The constant name puts G before V, so CarEngineG3V2 is
        /// Car/Engine/Variant2/G3.
        /// </summary>
        public const string CarEngineG1V1 = "Car/Engine/Variant1/G1";
        public const string CarEngineG2V1 = "Car/Engine/Variant1/G2";
        public const string CarEngineG3V1 = "Car/Engine/Variant1/G3";
        public const string CarEngineG4V1 = "Car/Engine/Variant1/G4";
        public const string CarEngineG5V1 = "Car/Engine/Variant1/G5";
        public const string CarEngineG6V1 = "Car/Engine/Variant1/G6";
        public const string CarEngineG7V1 = "Car/Engine/Variant1/G7";
        public const string CarEngineTrafficV1 = "Car/Engine/Variant1/Traffic";

        /// <summary>
        /// Variant 2 stops at G5, variants 3 and 4 at G6, and variants 1 and 5 at G7, so any code
        /// that composes these names by G number must stay within each variant's range.
        /// </summary>
        public const string CarEngineG1V2 = "Car/Engine/Variant2/G1";
        public const string CarEngineG2V2 = "Car/Engine/Variant2/G2";
        public const string CarEngineG3V2 = "Car/Engine/Variant2/G3";
        public const string CarEngineG4V2 = "Car/Engine/Variant2/G4";
        public const string CarEngineG5V2 = "Car/Engine/Variant2/G5";
        public const string CarEngineTrafficV2 = "Car/Engine/Variant2/Traffic";

        public const string CarEngineG1V3 = "Car/Engine/Variant3/G1";
        public const string CarEngineG2V3 = "Car/Engine/Variant3/G2";
        public const string CarEngineG3V3 = "Car/Engine/Variant3/G3";
        public const string CarEngineG4V3 = "Car/Engine/Variant3/G4";
        public const string CarEngineG5V3 = "Car/Engine/Variant3/G5";
        public const string CarEngineG6V3 = "Car/Engine/Variant3/G6";
        public const string CarEngineTrafficV3 = "Car/Engine/Variant3/Traffic";

        public const string CarEngineG1V4 = "Car/Engine/Variant4/G1";
        public const string CarEngineG2V4 = "Car/Engine/Variant4/G2";
        public const string CarEngineG3V4 = "Car/Engine/Variant4/G3";
        public const string CarEngineG4V4 = "Car/Engine/Variant4/G4";
        public const string CarEngineG5V4 = "Car/Engine/Variant4/G5";
        public const string CarEngineG6V4 = "Car/Engine/Variant4/G6";
        public const string CarEngineTrafficV4 = "Car/Engine/Variant4/Traffic";

        public const string CarEngineG1V5 = "Car/Engine/Variant5/G1";
        public const string CarEngineG2V5 = "Car/Engine/Variant5/G2";
        public const string CarEngineG3V5 = "Car/Engine/Variant5/G3";
        public const string CarEngineG4V5 = "Car/Engine/Variant5/G4";
        public const string CarEngineG5V5 = "Car/Engine/Variant5/G5";
        public const string CarEngineG6V5 = "Car/Engine/Variant5/G6";
        public const string CarEngineG7V5 = "Car/Engine/Variant5/G7";
        public const string CarEngineTrafficV5 = "Car/Engine/Variant5/Traffic";

        /// <summary>
        /// Other vehicle sounds: braking, entering a car, a cop siren and helicopter blades.
        /// </summary>
        public const string CarBrake = "Car/Brake";

        public const string CarEnter = "Car/Enter";

        public const string CarCopSiren = "Car/CopSiren";

        public const string HelicopterBlades = "Helicopter/Blades";

        /// <summary>
        /// NPC voices split by behaviour and gender; the hit reactions and cop voice further down
        /// share the NPC/Vocalize prefix.
        /// </summary>
        public const string NpcCarManVocalize = "NPC/Vocalize/FromCar/Man";
        public const string NpcAgressiveManVocalize = "NPC/Vocalize/Agressive/Man";
        public const string NpcCowardManVocalize = "NPC/Vocalize/Coward/Man";
        public const string NpcCowardWomanVocalize = "NPC/Vocalize/Coward/Woman";

        /// <summary>
        /// Impact sounds under Hit: car collisions by strength, bodies struck by bullet, melee,
        /// laser or shotgun, body against body, and a hit marker.
        /// </summary>
        public const string HitCarHard = "Hit/Car/Hard";
        public const string HitCarLight = "Hit/Car/Light";
        public const string HitBulletBody = "Hit/Bullet/Body";
        public const string HitMeleeBody = "Hit/Melee/Body";
        /// <summary>
        /// The constant is spelled Lazer while its value says Laser; only the value reaches code
        /// that receives it.
        /// </summary>
        public const string HitLazerBody = "Hit/Laser/Body";
        public const string HitShotgunBody = "Hit/Shotgun/Body";
        public const string HitBodyBody = "Hit/BodyToBody";
        public const string HitMark = "Hit/HitMark";

        public const string VocalizeHitMan = "NPC/Vocalize/Hit/Man";
        public const string VocalizeHitWoman = "NPC/Vocalize/Hit/Woman";
        public const string VocalizeCop = "NPC/Vocalize/Cop";

        /// <summary>
        /// Human movement, gun choice and reload cues.
        /// </summary>
        public const string MoveHuman = "Move/Human";

        public const string ChooseGun = "Weapon/ChooseGun";

        public const string Reload = "Weapon/Reload";

        /// <summary>
        /// Quest outcome cues, one for completion and one for failure.
        /// </summary>
        public const string QuestComplete = "Quest/Complete";
        
        public const string QuestFail = "Quest/Fail";

        /// <summary>
        /// Player state cues: death, low health, low stamina, health pack and swimming.
        /// </summary>
        public const string PlayerDeath = "Player/Death";
        public const string PlayerHealthLow = "Player/HealthLow";
        public const string PlayerStaminaLow = "Player/StaminaLow";
        public const string PlayerHealthpack = "Player/Healthpack";
        public const string PlayerSwim = "Player/Swim";

        /// <summary>
        /// Interface feedback for button clicks and menu tab selection.
        /// </summary>
        public const string ButtonClick = "UI/ButtonClick";
        public const string MenuTabSelect = "UI/MenuTabSelect";

        /// <summary>
        /// Pickup cues for ammo, money, collectibles and quest items.
        /// </summary>
        public const string PickupAmmo = "Pickup/Ammo";
        public const string PickupMoney = "Pickup/Money";
        public const string PickupCollectible = "Pickup/Collectible";
        public const string PickupQuest = "Pickup/Quest";

        /// <summary>
        /// MenuMusic is the only entry under Music.
        /// </summary>
        public const string MenuMusic = "Music/MenuMusic";

        /// <summary>
        /// WaterStream has the same text as VisualEffectType.WaterStream, while the visual spark
        /// effect is spelled ElectricSparks, unlike ElectricSpark here.
        /// </summary>
        public const string WaterStream = "Environment/WaterStream";
        public const string ElectricSpark = "Environment/ElectricSpark";
        public const string PlasticHit = "Environment/PlasticHit";
        public const string MetalHit = "Environment/MetalHit";
    }
}
