/*
 * Holds a fixed catalogue of path-style string tags, with one public static readonly array per
 * category: characters, vehicles, clothing, currencies, buffs, stat levels and stat types, ammo,
 * items, weapons, sounds, visual effects, game modes, scenes, quests, pickups, shop previews,
 * vehicle colours, tutorial UI, spawn sets and camera configs. There are no methods and no
 * instance state. Every array is built once by the static initializer and is read through the type
 * name. Most entries use a slash-separated Category/Sub/Name form, but a few arrays hold flat
 * names. This using brings in StatTypes, whose members fill the StatType array.
 */
using Brarorix.Top.Common.Stats;

namespace Brarorix.SelectiveStrings {
    /// <summary>
    /// The class is an ordinary non-static class, yet every member is const or static, so an
    /// instance can be created but carries no data. The readonly modifier only stops the array
    /// fields from being reassigned. The arrays themselves stay mutable, so a write such as
    /// Weapon[0] = "x" compiles. Because every reader shares the same array object, that write
    /// would change the tag they all see for the rest of the process.
    /// </summary>
    public class SelectiveStringTagsContainer {
        /// <summary>
        /// Constants are compiled into every assembly that references them, so a changed string
        /// reaches those assemblies only after they are rebuilt. This constant is also the first
        /// entry of the Currency array below, so DefaultCurrency and Currency[0] hold the same
        /// string.
        /// </summary>
        public const string DefaultCurrency = "Currency/Money";
        /// <summary>
        /// Also used as the second entry of the Currency array, so Gems and Currency[1] are the
        /// same string.
        /// </summary>
        public const string Gems = "Currency/Gems";
        /// <summary>
        /// Also used as the third and last entry of the Currency array, so SkillPoints and
        /// Currency[2] are the same string.
        /// </summary>
        public const string SkillPoints = "Currency/SkillPoints";
        /// <summary>
        /// Level shares the Currency/ prefix with the constants above but is not placed in the
        /// Currency array. Code that walks Currency therefore sees only three tags and never this
        /// one. Anything needing the level tag has to name this constant directly.
        /// </summary>
        public const string Level = "Currency/Level";

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] NPC = {
                                                  "NPC/DefaultNPC",
                                                  "NPC/DefaultCowardNPC",
                                                  "NPC/Police1Weak",
                                                  "NPC/Police2Weak",
                                                  "NPC/Police1Normal",
                                                  "NPC/Police2Normal",
                                                  "NPC/Police1Strong",
                                                  "NPC/Police2Strong",
                                                  "NPC/BlackGangster1",
                                                  "NPC/BlackGangster2",
                                                  "NPC/Asian1",
                                                  "NPC/Asian2",
                                                  "NPC/Boxer1",
                                                  "NPC/FatMan1",
                                                  "NPC/FatMan2",
                                                  "NPC/SimpleMan1",
                                                  "NPC/SimpleMan2",
                                                  "NPC/SimpleMan3",                          
                                                  "NPC/SimpleMan3WithGun",
                                                  "NPC/OldMan1",
                                                  "NPC/Soldier1",
                                                  "NPC/Soldier2",
                                                  "NPC/SimpleWoman1",
                                                  "NPC/SimpleWoman1WithGun",
                                                  "NPC/SimpleWoman2",
                                                  "NPC/SimpleWoman2WithGun",
                                                  "NPC/OldWoman1",
                                                  "NPC/OldWomanWithGun",
                                                  "NPC/OldManWithGun",
                                                  
                                                  //Tutorial:
                                                  "NPC/Tutorial/QuestNPC",
                                                  "NPC/Tutorial/QuestNPC2",
                                                  
                                                  //Quest Actors:
                                                  "NPC/QuestActors/Jackson",
                                                  "NPC/QuestActors/Jo",
                                                  "NPC/QuestActors/Simon",
                                                  "NPC/QuestActors/Ola",
                                                  "NPC/QuestActors/Soma",
                                                  
                                                  // Bums
                                                  "NPC/BottleMan",
                                                  "NPC/CanMan"
                                              };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] Vehicle = {
                                                      "Vehicle/Car/Ambulance",
                                                      "Vehicle/Car/Dodge",
                                                      "Vehicle/Car/Hummer",
                                                      "Vehicle/Car/Jeep",
                                                      "Vehicle/Car/MiniCooper",
                                                      "Vehicle/Car/Police/Police",
                                                      "Vehicle/Car/Police/JeepWithLights",
                                                      "Vehicle/Car/Porsche",
                                                      "Vehicle/Car/Sedan",
                                                      "Vehicle/Car/Taxi",
                                                      "Vehicle/Car/Universal",
                                                      "Vehicle/Car/Van",
                                                      //Tutorial
                                                      "Vehicle/Tutorial/Car/QuestCarDodge",
                                                      //SPECIAL
                                                      "Vehicle/Special/Tank",
                                                      //MOTO
                                                      "Vehicle/Moto/Chopper",
                                                      //SPECIAL Moto Police
                                                      "Vehicle/Moto/Police/CopBike",
                                                      //Special police
                                                      "Vehicle/Special/HelicopterShark",
                                                      
                                                      // Shop moto
                                                      "Vehicle/Moto/Sport"
                                                  };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] Clothes = {
                                                      // Default body forms must always be first! Player can't drop it;
                                                      "Clothes/Default/ArmsFull",
                                                      "Clothes/Default/Body",
                                                      "Clothes/Default/Face",
                                                      "Clothes/Default/Foots",
                                                      "Clothes/Default/ForearmsFull",
                                                      "Clothes/Default/HandlessArm",
                                                      "Clothes/Default/HandlessForearms",
                                                      "Clothes/Default/Hands",
                                                      "Clothes/Default/Head",
                                                      "Clothes/Default/HeadFull",
                                                      "Clothes/Default/Shins",
                                                      "Clothes/Default/Thight",

                                                      //Below is droppable!
                                                  
                                                      // Accessory
                                                      "Clothes/Accessory/Bracelet1",
                                                      "Clothes/Accessory/Bracelet2",
                                                      "Clothes/Accessory/Bracelet3",
                                                      "Clothes/Accessory/Chain",
                                                  
                                                      // Hat
                                                      "Clothes/Head/Hat/Cape",
                                                      "Clothes/Head/Hat/MotoHelm",
                                                      "Clothes/Head/Hat/Cape2",
                                                      "Clothes/Head/Hat/SkullCap",
                                                      "Clothes/Head/Hat/WinterHat",
                                                      "Clothes/Head/Hat/WolfHat",
                                                  
                                                      // Face
                                                      "Clothes/Head/Face/CarnavalMask",
                                                      "Clothes/Head/Face/WhiteMask",
                                                      "Clothes/Head/Face/Sunglasses",
                                                      "Clothes/Head/Face/Bage",
                                                  
                                                      // Body
                                                      "Clothes/Body/HarleyJacket",
                                                      "Clothes/Body/BrarorixTShirt",
                                                      "Clothes/Body/BrownTShirt",
                                                      "Clothes/Body/Coat",
                                                      "Clothes/Body/Hoodie",
                                                      "Clothes/Body/Vest",
                        
                                                      // Hands
                                                      "Clothes/Hands/Gloves",
                                                  
                                                      // Legs
                                                      "Clothes/Legs/Shorts",
                                                      "Clothes/Legs/Pans",
                                                      "Clothes/Legs/Jeans",
                                                      "Clothes/Legs/SportPants",
                                                  
                                                      // Foot
                                                      "Clothes/Foot/Slippers",
                                                      "Clothes/Foot/Sneakers",
                                                      "Clothes/Foot/Boots",
                                                  };

        /// <summary>
        /// The entries are built from the constants above rather than from literals, so they match
        /// them exactly: index 0 is Currency/Money, 1 is Currency/Gems and 2 is
        /// Currency/SkillPoints. Comparing an entry with the matching constant by value therefore
        /// succeeds. Editing one of those constants changes the matching entry here in the same
        /// build, with no second place to update.
        /// </summary>
        public static readonly string[] Currency = {
                                                    DefaultCurrency,
                                                    Gems,
                                                    SkillPoints
                                                };

        /// <summary>
        /// Three buff tags at indices 0 to 2. Positions are fixed by this initializer, so inserting
        /// an entry shifts every later one. For example, adding a tag at the front would move
        /// Buff/Speedup from index 2 to index 3.
        /// </summary>
        public static readonly string[] Buff = {
                                                   "Buff/Immortal",
                                                   "Buff/Timelapse",
                                                   "Buff/Speedup"
                                               };

        /// <summary>
        /// The array holds 54 stat groups, each with exactly five consecutive levels, lvl1 through
        /// lvl5, for 270 entries. Because every group has the same size, an entry's position
        /// follows from its group and level: index i is group i / 5, level i % 5 + 1. For example,
        /// index 12 is group 2, level 3, which is Stat/MaxMedKits/lvl3. The groups run through the
        /// personal stats and defences, then SteelDamage and MeleeDamage. Next come five weapon
        /// stats for each of seven weapon classes, and last the three CarControl stats. A group
        /// with other than five levels would break that arithmetic for every group after it.
        /// </summary>
        public static readonly string[] StatSkill = {
                                                        //MaxHP
                                                        "Stat/MaxHP/lvl1",
                                                        "Stat/MaxHP/lvl2",
                                                        "Stat/MaxHP/lvl3",
                                                        "Stat/MaxHP/lvl4",
                                                        "Stat/MaxHP/lvl5",
                                                    
                                                        //HPRegen
                                                        "Stat/HPRegen/lvl1",
                                                        "Stat/HPRegen/lvl2",
                                                        "Stat/HPRegen/lvl3",
                                                        "Stat/HPRegen/lvl4",
                                                        "Stat/HPRegen/lvl5",
                                                    
                                                        //MaxMedKits
                                                        "Stat/MaxMedKits/lvl1",
                                                        "Stat/MaxMedKits/lvl2",
                                                        "Stat/MaxMedKits/lvl3",
                                                        "Stat/MaxMedKits/lvl4",
                                                        "Stat/MaxMedKits/lvl5",
                                                    
                                                        //ArmorPower
                                                        "Stat/ArmorPower/lvl1",
                                                        "Stat/ArmorPower/lvl2",
                                                        "Stat/ArmorPower/lvl3",
                                                        "Stat/ArmorPower/lvl4",
                                                        "Stat/ArmorPower/lvl5",
                                                    
                                                        //MaxArmorItems
                                                        "Stat/MaxArmorItems/lvl1",
                                                        "Stat/MaxArmorItems/lvl2",
                                                        "Stat/MaxArmorItems/lvl3",
                                                        "Stat/MaxArmorItems/lvl4",
                                                        "Stat/MaxArmorItems/lvl5",
                                                        //MaxStamina
                                                        "Stat/MaxStamina/lvl1",
                                                        "Stat/MaxStamina/lvl2",
                                                        "Stat/MaxStamina/lvl3",
                                                        "Stat/MaxStamina/lvl4",
                                                        "Stat/MaxStamina/lvl5",
                                                    
                                                        //StaminaRegen
                                                        "Stat/StaminaRegen/lvl1",
                                                        "Stat/StaminaRegen/lvl2",
                                                        "Stat/StaminaRegen/lvl3",
                                                        "Stat/StaminaRegen/lvl4",
                                                        "Stat/StaminaRegen/lvl5",
                                                    
                                                        //SwimmingSpeed
                                                        "Stat/Swiming/lvl1",
                                                        "Stat/Swiming/lvl2",
                                                        "Stat/Swiming/lvl3",
                                                        "Stat/Swiming/lvl4",
                                                        "Stat/Swiming/lvl5",
                                                    
                                                        //SwimmingStaminaCost
                                                        "Stat/SwimingStaminaCost/lvl1",
                                                        "Stat/SwimingStaminaCost/lvl2",
                                                        "Stat/SwimingStaminaCost/lvl3",
                                                        "Stat/SwimingStaminaCost/lvl4",
                                                        "Stat/SwimingStaminaCost/lvl5",
                                                    
 
                                                        //MeleeDefence
                                                        "Stat/Defence/Melee/lvl1",
                                                        "Stat/Defence/Melee/lvl2",
                                                        "Stat/Defence/Melee/lvl3",
                                                        "Stat/Defence/Melee/lvl4",
                                                        "Stat/Defence/Melee/lvl5",
                                                    
                                                        //BulletsDefence
                                                        "Stat/Defence/Bullets/lvl1",
                                                        "Stat/Defence/Bullets/lvl2",
                                                        "Stat/Defence/Bullets/lvl3",
                                                        "Stat/Defence/Bullets/lvl4",
                                                        "Stat/Defence/Bullets/lvl5",
                                                    
                                                        //ExplosionDefence
                                                        "Stat/Defence/Explosions/lvl1",
                                                        "Stat/Defence/Explosions/lvl2",
                                                        "Stat/Defence/Explosions/lvl3",
                                                        "Stat/Defence/Explosions/lvl4",
                                                        "Stat/Defence/Explosions/lvl5",
                                                    
                                                        //ImpactDefence
                                                        "Stat/Defence/Impact/lvl1",
                                                        "Stat/Defence/Impact/lvl2",
                                                        "Stat/Defence/Impact/lvl3",
                                                        "Stat/Defence/Impact/lvl4",
                                                        "Stat/Defence/Impact/lvl5",
                                                    
                                                        //FallDefence
                                                        "Stat/Defence/Fall/lvl1",
                                                        "Stat/Defence/Fall/lvl2",
                                                        "Stat/Defence/Fall/lvl3",
                                                        "Stat/Defence/Fall/lvl4",
                                                        "Stat/Defence/Fall/lvl5",
                                                    
                                                        //SteelDamage
                                                        "Stat/SteelDamage/lvl1",
                                                        "Stat/SteelDamage/lvl2",
                                                        "Stat/SteelDamage/lvl3",
                                                        "Stat/SteelDamage/lvl4",
                                                        "Stat/SteelDamage/lvl5",

                                                        //MeleeDamage
                                                        "Stat/MeleeDamage/lvl1",
                                                        "Stat/MeleeDamage/lvl2",
                                                        "Stat/MeleeDamage/lvl3",
                                                        "Stat/MeleeDamage/lvl4",
                                                        "Stat/MeleeDamage/lvl5",
                                                    
                                                        //Pistol/Damage
                                                        "Stat/Pistol/Damage/lvl1",
                                                        "Stat/Pistol/Damage/lvl2",
                                                        "Stat/Pistol/Damage/lvl3",
                                                        "Stat/Pistol/Damage/lvl4",
                                                        "Stat/Pistol/Damage/lvl5",
                                                    
                                                        //Pistol/ReloadSpeed
                                                        "Stat/Pistol/ReloadSpeed/lvl1",
                                                        "Stat/Pistol/ReloadSpeed/lvl2",
                                                        "Stat/Pistol/ReloadSpeed/lvl3",
                                                        "Stat/Pistol/ReloadSpeed/lvl4",
                                                        "Stat/Pistol/ReloadSpeed/lvl5",
                                                    
                                                        //Pistol/Clip
                                                        "Stat/Pistol/Clip/lvl1",
                                                        "Stat/Pistol/Clip/lvl2",
                                                        "Stat/Pistol/Clip/lvl3",
                                                        "Stat/Pistol/Clip/lvl4",
                                                        "Stat/Pistol/Clip/lvl5",
                                                    
                                                        //Pistol/MaxAmmo
                                                        "Stat/Pistol/MaxAmmo/lvl1",
                                                        "Stat/Pistol/MaxAmmo/lvl2",
                                                        "Stat/Pistol/MaxAmmo/lvl3",
                                                        "Stat/Pistol/MaxAmmo/lvl4",
                                                        "Stat/Pistol/MaxAmmo/lvl5",
                                                    
                                                        //Pistol/FireRate
                                                        "Stat/Pistol/FireRate/lvl1",
                                                        "Stat/Pistol/FireRate/lvl2",
                                                        "Stat/Pistol/FireRate/lvl3",
                                                        "Stat/Pistol/FireRate/lvl4",
                                                        "Stat/Pistol/FireRate/lvl5",
                                                    
                                                        //SMG/Damage
                                                        "Stat/SMG/Damage/lvl1",
                                                        "Stat/SMG/Damage/lvl2",
                                                        "Stat/SMG/Damage/lvl3",
                                                        "Stat/SMG/Damage/lvl4",
                                                        "Stat/SMG/Damage/lvl5",
                                                    
                                                        //SMG/ReloadSpeed
                                                        "Stat/SMG/ReloadSpeed/lvl1",
                                                        "Stat/SMG/ReloadSpeed/lvl2",
                                                        "Stat/SMG/ReloadSpeed/lvl3",
                                                        "Stat/SMG/ReloadSpeed/lvl4",
                                                        "Stat/SMG/ReloadSpeed/lvl5",
                                                    
                                                        //SMG/Clip
                                                        "Stat/SMG/Clip/lvl1",
                                                        "Stat/SMG/Clip/lvl2",
                                                        "Stat/SMG/Clip/lvl3",
                                                        "Stat/SMG/Clip/lvl4",
                                                        "Stat/SMG/Clip/lvl5",
                                                    
                                                        //SMG/MaxAmmo
                                                        "Stat/SMG/MaxAmmo/lvl1",
                                                        "Stat/SMG/MaxAmmo/lvl2",
                                                        "Stat/SMG/MaxAmmo/lvl3",
                                                        "Stat/SMG/MaxAmmo/lvl4",
                                                        "Stat/SMG/MaxAmmo/lvl5",
                                                    
                                                        //SMG/FireRate
                                                        "Stat/SMG/FireRate/lvl1",
                                                        "Stat/SMG/FireRate/lvl2",
                                                        "Stat/SMG/FireRate/lvl3",
                                                        "Stat/SMG/FireRate/lvl4",
                                                        "Stat/SMG/FireRate/lvl5",
                                                    
                                                        //Shotgun/Damage
                                                        "Stat/Shotgun/Damage/lvl1",
                                                        "Stat/Shotgun/Damage/lvl2",
                                                        "Stat/Shotgun/Damage/lvl3",
                                                        "Stat/Shotgun/Damage/lvl4",
                                                        "Stat/Shotgun/Damage/lvl5",
                                                    
                                                        //Shotgun/ReloadSpeed
                                                        "Stat/Shotgun/ReloadSpeed/lvl1",
                                                        "Stat/Shotgun/ReloadSpeed/lvl2",
                                                        "Stat/Shotgun/ReloadSpeed/lvl3",
                                                        "Stat/Shotgun/ReloadSpeed/lvl4",
                                                        "Stat/Shotgun/ReloadSpeed/lvl5",
                                                    
                                                        //Shotgun/Clip
                                                        "Stat/Shotgun/Clip/lvl1",
                                                        "Stat/Shotgun/Clip/lvl2",
                                                        "Stat/Shotgun/Clip/lvl3",
                                                        "Stat/Shotgun/Clip/lvl4",
                                                        "Stat/Shotgun/Clip/lvl5",
                                                    
                                                        //Shotgun/MaxAmmo
                                                        "Stat/Shotgun/MaxAmmo/lvl1",
                                                        "Stat/Shotgun/MaxAmmo/lvl2",
                                                        "Stat/Shotgun/MaxAmmo/lvl3",
                                                        "Stat/Shotgun/MaxAmmo/lvl4",
                                                        "Stat/Shotgun/MaxAmmo/lvl5",
                                                    
                                                        //Shotgun/FireRate
                                                        "Stat/Shotgun/FireRate/lvl1",
                                                        "Stat/Shotgun/FireRate/lvl2",
                                                        "Stat/Shotgun/FireRate/lvl3",
                                                        "Stat/Shotgun/FireRate/lvl4",
                                                        "Stat/Shotgun/FireRate/lvl5",
                                                    
                                                        //Rifle/Damage
                                                        "Stat/Rifle/Damage/lvl1",
                                                        "Stat/Rifle/Damage/lvl2",
                                                        "Stat/Rifle/Damage/lvl3",
                                                        "Stat/Rifle/Damage/lvl4",
                                                        "Stat/Rifle/Damage/lvl5",
                                                    
                                                        //Rifle/ReloadSpeed
                                                        "Stat/Rifle/ReloadSpeed/lvl1",
                                                        "Stat/Rifle/ReloadSpeed/lvl2",
                                                        "Stat/Rifle/ReloadSpeed/lvl3",
                                                        "Stat/Rifle/ReloadSpeed/lvl4",
                                                        "Stat/Rifle/ReloadSpeed/lvl5",
                                                    
                                                        //Rifle/Clip
                                                        "Stat/Rifle/Clip/lvl1",
                                                        "Stat/Rifle/Clip/lvl2",
                                                        "Stat/Rifle/Clip/lvl3",
                                                        "Stat/Rifle/Clip/lvl4",
                                                        "Stat/Rifle/Clip/lvl5",
                                                    
                                                        //Rifle/MaxAmmo
                                                        "Stat/Rifle/MaxAmmo/lvl1",
                                                        "Stat/Rifle/MaxAmmo/lvl2",
                                                        "Stat/Rifle/MaxAmmo/lvl3",
                                                        "Stat/Rifle/MaxAmmo/lvl4",
                                                        "Stat/Rifle/MaxAmmo/lvl5",
                                                    
                                                        //Rifle/FireRate
                                                        "Stat/Rifle/FireRate/lvl1",
                                                        "Stat/Rifle/FireRate/lvl2",
                                                        "Stat/Rifle/FireRate/lvl3",
                                                        "Stat/Rifle/FireRate/lvl4",
                                                        "Stat/Rifle/FireRate/lvl5",
                                                    
                                                        //Heavy/Damage
                                                        "Stat/Heavy/Damage/lvl1",
                                                        "Stat/Heavy/Damage/lvl2",
                                                        "Stat/Heavy/Damage/lvl3",
                                                        "Stat/Heavy/Damage/lvl4",
                                                        "Stat/Heavy/Damage/lvl5",
                                                    
                                                        //Heavy/ReloadSpeed
                                                        "Stat/Heavy/ReloadSpeed/lvl1",
                                                        "Stat/Heavy/ReloadSpeed/lvl2",
                                                        "Stat/Heavy/ReloadSpeed/lvl3",
                                                        "Stat/Heavy/ReloadSpeed/lvl4",
                                                        "Stat/Heavy/ReloadSpeed/lvl5",
                                                    
                                                        //Heavy/Clip
                                                        "Stat/Heavy/Clip/lvl1",
                                                        "Stat/Heavy/Clip/lvl2",
                                                        "Stat/Heavy/Clip/lvl3",
                                                        "Stat/Heavy/Clip/lvl4",
                                                        "Stat/Heavy/Clip/lvl5",
                                                    
                                                        //Heavy/MaxAmmo
                                                        "Stat/Heavy/MaxAmmo/lvl1",
                                                        "Stat/Heavy/MaxAmmo/lvl2",
                                                        "Stat/Heavy/MaxAmmo/lvl3",
                                                        "Stat/Heavy/MaxAmmo/lvl4",
                                                        "Stat/Heavy/MaxAmmo/lvl5",
                                                    
                                                        //Heavy/FireRate
                                                        "Stat/Heavy/FireRate/lvl1",
                                                        "Stat/Heavy/FireRate/lvl2",
                                                        "Stat/Heavy/FireRate/lvl3",
                                                        "Stat/Heavy/FireRate/lvl4",
                                                        "Stat/Heavy/FireRate/lvl5",
                                                    
                                                        //Unique/Damage
                                                        "Stat/Unique/Damage/lvl1",
                                                        "Stat/Unique/Damage/lvl2",
                                                        "Stat/Unique/Damage/lvl3",
                                                        "Stat/Unique/Damage/lvl4",
                                                        "Stat/Unique/Damage/lvl5",
                                                    
                                                        //Unique/ReloadSpeed
                                                        "Stat/Unique/ReloadSpeed/lvl1",
                                                        "Stat/Unique/ReloadSpeed/lvl2",
                                                        "Stat/Unique/ReloadSpeed/lvl3",
                                                        "Stat/Unique/ReloadSpeed/lvl4",
                                                        "Stat/Unique/ReloadSpeed/lvl5",
                                                    
                                                        //Unique/Clip
                                                        "Stat/Unique/Clip/lvl1",
                                                        "Stat/Unique/Clip/lvl2",
                                                        "Stat/Unique/Clip/lvl3",
                                                        "Stat/Unique/Clip/lvl4",
                                                        "Stat/Unique/Clip/lvl5",
                                                    
                                                        //Unique/MaxAmmo
                                                        "Stat/Unique/MaxAmmo/lvl1",
                                                        "Stat/Unique/MaxAmmo/lvl2",
                                                        "Stat/Unique/MaxAmmo/lvl3",
                                                        "Stat/Unique/MaxAmmo/lvl4",
                                                        "Stat/Unique/MaxAmmo/lvl5",
                                                    
                                                        //Unique/FireRate
                                                        "Stat/Unique/FireRate/lvl1",
                                                        "Stat/Unique/FireRate/lvl2",
                                                        "Stat/Unique/FireRate/lvl3",
                                                        "Stat/Unique/FireRate/lvl4",
                                                        "Stat/Unique/FireRate/lvl5",

                                                        //MachineGun/Damage
                                                        "Stat/MachineGun/Damage/lvl1",
                                                        "Stat/MachineGun/Damage/lvl2",
                                                        "Stat/MachineGun/Damage/lvl3",
                                                        "Stat/MachineGun/Damage/lvl4",
                                                        "Stat/MachineGun/Damage/lvl5",
                                                    
                                                        //MachineGun/ReloadSpeed
                                                        "Stat/MachineGun/ReloadSpeed/lvl1",
                                                        "Stat/MachineGun/ReloadSpeed/lvl2",
                                                        "Stat/MachineGun/ReloadSpeed/lvl3",
                                                        "Stat/MachineGun/ReloadSpeed/lvl4",
                                                        "Stat/MachineGun/ReloadSpeed/lvl5",
                                                    
                                                        //MachineGun/Clip
                                                        "Stat/MachineGun/Clip/lvl1",
                                                        "Stat/MachineGun/Clip/lvl2",
                                                        "Stat/MachineGun/Clip/lvl3",
                                                        "Stat/MachineGun/Clip/lvl4",
                                                        "Stat/MachineGun/Clip/lvl5",
                                                    
                                                        //MachineGun/MaxAmmo
                                                        "Stat/MachineGun/MaxAmmo/lvl1",
                                                        "Stat/MachineGun/MaxAmmo/lvl2",
                                                        "Stat/MachineGun/MaxAmmo/lvl3",
                                                        "Stat/MachineGun/MaxAmmo/lvl4",
                                                        "Stat/MachineGun/MaxAmmo/lvl5",
                                                    
                                                        //MachineGun/FireRate
                                                        "Stat/MachineGun/FireRate/lvl1",
                                                        "Stat/MachineGun/FireRate/lvl2",
                                                        "Stat/MachineGun/FireRate/lvl3",
                                                        "Stat/MachineGun/FireRate/lvl4",
                                                        "Stat/MachineGun/FireRate/lvl5",
                                                      
                                                        //Car/Speed
                                                        "Stat/CarControl/Speed/lvl1",
                                                        "Stat/CarControl/Speed/lvl2",
                                                        "Stat/CarControl/Speed/lvl3",
                                                        "Stat/CarControl/Speed/lvl4",
                                                        "Stat/CarControl/Speed/lvl5",
                                                    
                                                        //Car/Acceleration
                                                        "Stat/CarControl/Acceleration/lvl1",
                                                        "Stat/CarControl/Acceleration/lvl2",
                                                        "Stat/CarControl/Acceleration/lvl3",
                                                        "Stat/CarControl/Acceleration/lvl4",
                                                        "Stat/CarControl/Acceleration/lvl5",
                                                    
                                                        //Car/Health
                                                        "Stat/CarControl/Health/lvl1",
                                                        "Stat/CarControl/Health/lvl2",
                                                        "Stat/CarControl/Health/lvl3",
                                                        "Stat/CarControl/Health/lvl4",
                                                        "Stat/CarControl/Health/lvl5"
                                                    };
        /// <summary>
        /// The array holds 55 entries: StatTypes.None at index 0, followed by 54 stats, one per
        /// StatSkill group. The strings come from StatTypes members, not from literals in this
        /// file. The group order differs from StatSkill. MeleeDamage comes before SteelDamage here
        /// but after it there. The MachineGun block follows SMG here but is the last weapon class
        /// there. So a StatSkill index divided by five, plus one, does not always give the matching
        /// StatType index.
        /// </summary>
        public static readonly string[] StatType = {
                                                       StatTypes.None,
                                                       StatTypes.MaxHP,
                                                       StatTypes.HPRegen,
                                                       StatTypes.MaxMedKits,
                                                       StatTypes.ArmorPower,
                                                       StatTypes.MaxArmorKits,
                                                       StatTypes.MaxStamina,
                                                       StatTypes.StaminaRegen,
                                                       StatTypes.SwimmingSpeed,
                                                       StatTypes.SwimmingStaminaCost,
                                                       StatTypes.MeleeDefence,
                                                       StatTypes.BulletsDefence,
                                                       StatTypes.ExplosionDefence,
                                                       StatTypes.ImpactDefence,
                                                       StatTypes.FallDefence,
                                                       StatTypes.MeleeDamage,
                                                       StatTypes.SteelDamage,
                                                       StatTypes.PistolDamage,
                                                       StatTypes.PistolReloadSpeed,
                                                       StatTypes.PistolClip,
                                                       StatTypes.PistolMaxAmmo,
                                                       StatTypes.PistolFireRate,
                                                       StatTypes.SMGDamage,
                                                       StatTypes.SMGReloadSpeed,
                                                       StatTypes.SMGClip,
                                                       StatTypes.SMGMaxAmmo,
                                                       StatTypes.SMGFireRate,
                                                       StatTypes.MachineGunDamage,
                                                       StatTypes.MachineGunReloadSpeed,
                                                       StatTypes.MachineGunClip,
                                                       StatTypes.MachineGunMaxAmmo,
                                                       StatTypes.MachineGunFireRate,
                                                       StatTypes.ShotgunDamage,
                                                       StatTypes.ShotgunReloadSpeed,
                                                       StatTypes.ShotgunClip,
                                                       StatTypes.ShotgunMaxAmmo,
                                                       StatTypes.ShotgunFireRate,
                                                       StatTypes.RifleDamage,
                                                       StatTypes.RifleReloadSpeed,
                                                       StatTypes.RifleClip,
                                                       StatTypes.RifleMaxAmmo,
                                                       StatTypes.RifleFireRate,
                                                       StatTypes.HeavyDamage,
                                                       StatTypes.HeavyReloadSpeed,
                                                       StatTypes.HeavyClip,
                                                       StatTypes.HeavyMaxAmmo,
                                                       StatTypes.HeavyFireRate,
                                                       StatTypes.UniqueDamage,
                                                       StatTypes.UniqueReloadSpeed,
                                                       StatTypes.UniqueClip,
                                                       StatTypes.UniqueMaxAmmo,
                                                       StatTypes.UniqueFireRate,
                                                       StatTypes.CarSpeed,
                                                       StatTypes.CarAcceleration,
                                                       StatTypes.CarHealth
                                                   };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] Ammo = {
                                                   "Ammo/9mm",
                                                   "Ammo/5.56mm",
                                                   "Ammo/12cal",
                                                   "Ammo/LauncherGrenade",
                                                   "Ammo/Rocket",
                                                   "Ammo/Aerostats"
                                               };
        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] Item = {
                                                   "Item/SmallMedkit",
                                                   "Item/Armor",
                                                   "Item/RepairKit"
                                               };

        /// <summary>
        /// Seven tags under the NPCWeapon/ prefix, at indices 0 (AK-47) to 6 (RocketLauncher), kept
        /// apart from the Weapon array. NPCWeapon/T4 here and Weapon/Shotgun/T4 there are different
        /// strings, so an exact match against one array never finds an entry of the other. AK-47
        /// and AK-47-Accurate are two separate tags that differ only by their suffix.
        /// </summary>
        public static readonly string[] NPCWeapon = {
                                                        "NPCWeapon/AK-47",
                                                        "NPCWeapon/AK-47-Accurate",
                                                        "NPCWeapon/T4",
                                                        "NPCWeapon/Glock",
                                                        "NPCWeapon/Revolwer",
                                                        "NPCWeapon/Fist",
                                                        "NPCWeapon/RocketLauncher"
                                                    };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] Weapon = {
                                                     // pistols
                                                     "Weapon/Pistol/AssaultRevolver",
                                                     "Weapon/Pistol/ColtM4",
                                                     "Weapon/Pistol/AerostatGun",
                                                     "Weapon/Pistol/G71",
                                                     "Weapon/Pistol/P20",
                                                     "Weapon/Pistol/TaurBull",
                                                     // SMG
                                                     "Weapon/SMG/AS2",
                                                     "Weapon/SMG/Chick",
                                                     "Weapon/SMG/Edon",
                                                     "Weapon/SMG/EGRM",
                                                     "Weapon/SMG/TRP",
                                                     // Shotgun
                                                     "Weapon/Shotgun/Be4",
                                                     "Weapon/Shotgun/Strikemace",
                                                     "Weapon/Shotgun/T4",
                                                     // Ruffle
                                                     "Weapon/Rifle/AAW1",
                                                     "Weapon/Rifle/AssaultGun",
                                                     "Weapon/Rifle/MA",
                                                     "Weapon/Rifle/MGun",
                                                     "Weapon/Rifle/TF9",
                                                     // Heavy
                                                     "Weapon/Heavy/G4",
                                                     "Weapon/Heavy/ImpulseRifle",
                                                     "Weapon/Heavy/MachineGun",
                                                     "Weapon/Heavy/RPG",
                                                     // Melee
                                                     "Weapon/Melee/Bagette",
                                                     "Weapon/Melee/Bayonet",
                                                     "Weapon/Melee/Cane",
                                                     "Weapon/Melee/HockeyClub",
                                                     "Weapon/Melee/K25",
                                                     "Weapon/Melee/Machete",
                                                     "Weapon/Melee/Megacatana",
                                                     "Weapon/Melee/Katana_quest",
                                                     // Quest Weapon
                                                     "Weapon/Melee/Pixkaxe",
                                                     "Weapon/Melee/WorkHummer",
                                                     "Weapon/Pistol/G71_Quest",
                                                     //Vehicle Weapon
                                                     "Weapon/Vehicle/AbramsGun",
                                                     "Weapon/Vehicle/AbramsMiniGun",
                                                     "Weapon/Vehicle/HelicopterMachineGun",
                                                     "Weapon/Vehicle/HelicopterLauncherGun",
                                                 };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] SoundTypes = {
                                                         "None",
                                                         "Pickup/Ammo",
                                                         "Pickup/Money",
                                                         "UI/ButtonClick",
                                                         "Music/MenuMusic",
                                                         "UI/MenuTabSelect",
                                                         "Ambient/City",
                                                         "Ambient/CityStreet",
                                                         "Ambient/FarCity",
                                                         "Ambient/CityPark1",
                                                         "Ambient/CityPark2",
                                                         "Ambient/Beach",
                                                         "Ambient/Ocean1",
                                                         "Ambient/Ocean2",
                                                         "Attack/Pistol/Laser",
                                                         "Attack/Pistol/Normal",
                                                         "Attack/Shotgun/Normal",
                                                         "Attack/Launcher/Grenade",
                                                         "Attack/Launcher/Rocket",
                                                         "Attack/Rifle/Laser/Single",
                                                         "Attack/Rifle/Normal/Single",
                                                         "Attack/Rifle/Laser/Automatic",
                                                         "Attack/Helicopter/MachineGun",
                                                         "Attack/Helicopter/Launcher",
                                                         "Attack/Melee",
                                                         "Car/Engine/Variant1/G1",
                                                         "Car/Engine/Variant1/G2",
                                                         "Car/Engine/Variant1/G3",
                                                         "Car/Engine/Variant1/G4",
                                                         "Car/Engine/Variant1/G5",
                                                         "Car/Engine/Variant1/G6",
                                                         "Car/Engine/Variant1/G7",
                                                         "Car/Engine/Variant2/G1",
                                                         "Car/Engine/Variant2/G2",
                                                         "Car/Engine/Variant2/G3",
                                                         "Car/Engine/Variant2/G4",
                                                         "Car/Engine/Variant2/G5",
                                                         "Car/Engine/Variant3/G1",
                                                         "Car/Engine/Variant3/G2",
                                                         "Car/Engine/Variant3/G3",
                                                         "Car/Engine/Variant3/G4",
                                                         "Car/Engine/Variant3/G5",
                                                         "Car/Engine/Variant3/G6",
                                                         "Car/Engine/Variant4/G1",
                                                         "Car/Engine/Variant4/G2",
                                                         "Car/Engine/Variant4/G3",
                                                         "Car/Engine/Variant4/G4",
                                                         "Car/Engine/Variant4/G5",
                                                         "Car/Engine/Variant4/G6",
                                                         "Car/Engine/Variant5/G1",
                                                         "Car/Engine/Variant5/G2",
                                                         "Car/Engine/Variant5/G3",
                                                         "Car/Engine/Variant5/G4",
                                                         "Car/Engine/Variant5/G5",
                                                         "Car/Engine/Variant5/G6",
                                                         "Car/Engine/Variant5/G7",
                                                         "Car/Engine/Variant1/Traffic",
                                                         "Car/Engine/Variant2/Traffic",
                                                         "Car/Engine/Variant3/Traffic",
                                                         "Car/Engine/Variant4/Traffic",
                                                         "Car/Engine/Variant5/Traffic",
                                                         "Car/Brake",
                                                         "Car/Enter",
                                                         "Hit/Car/Hard",
                                                         "Hit/Car/Light",
                                                         "Hit/Bullet/Body",
                                                         "Hit/Melee/Body",
                                                         "Hit/Laser/Body",
                                                         "Hit/Shotgun/Body",
                                                         "Hit/BodyToBody",
                                                         "Hit/HitMark",
                                                         "NPC/Vocalize/Hit/Man",
                                                         "NPC/Vocalize/Hit/Woman",
                                                         "Move/Human",
                                                         "Weapon/ChooseGun",
                                                         "Weapon/Reload",
                                                         "Quest/Complete",
                                                         "Quest/Fail",
                                                         "Player/Death",
                                                         "Player/HealthLow",
                                                         "Player/StaminaLow",
                                                         "Player/Healthpack",
                                                         "Player/Swim",
                                                         "UI/ButtonClick",
                                                         "UI/MenuTabSelect",
                                                         "Pickup/Ammo",
                                                         "Pickup/Money",
                                                         "Pickup/Collectible",
                                                         "Pickup/Quest",
                                                         "Music/MenuMusic",
                                                         "NPC/Vocalize/Coward/Man",
                                                         "NPC/Vocalize/Coward/Woman",
                                                         "NPC/Vocalize/Agressive/Man",
                                                         "NPC/Vocalize/Cop",
                                                         "Car/CopSiren",
                                                         "Attack/Explosion/Fire",
                                                         "Environment/WaterStream",
                                                         "Environment/ElectricSpark",
                                                         "Environment/PlasticHit",
                                                         "Environment/MetalHit",
                                                         "Helicopter/Blades",
                                                         "Attack/Aerostat/ShootRope"
                                                     };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] VisualEffect = {
                                                           "None",
                                                           //Bullet
                                                           "Shot tracer/Bullet/Light",
                                                           "Muzzle fire/Bullet/Medium",
                                                           "Muzzle fire/Bullet/Heavy",
                                                           //Player
                                                           "Buff/Player/QuadDamage",
                                                           "Buff/Player/Adrenaline",
                                                           //Hits
                                                           "Hit/Sparks",
                                                           "Hit/Dust",
                                                           "Hit/Blood",
                                                           //Explosion 
                                                           "Explosion/Impulse",
                                                           "Explosion/Dust",
                                                           //Destroy
                                                           "Death/Robot/Explosion",
                                                           "Death/Robot/Head explosion",
                                                           //Damaged 
                                                           "Damaged/Robot/Sparks",
                                                           //LevelUP
                                                           "LevelUp/Player",
                                                           //Other
                                                           "Other/Swim",
                                                           //Environment
                                                           "Explosion/Fire",
                                                           "Hit/DirectedSparks",

                                                           "Damaged/Vehicle/LightSmoke",
                                                           "Damaged/Vehicle/MediumSmoke",
                                                           "Damaged/Vehicle/FireAndSmoke",
                                                           "Environment/ElectricSparks",
                                                           "Environment/WaterStream",
                                                           "Environment/Garbage",
                                                           "Environment/Papers",
                                                           "Other/RopeBreak",
                                                           "Explosion/AerostatProjectileExplosion",
                                                           "Muzzle fire/Bullet/BulletShell",
                                                           // TEST
                                                           "Test/Tracer",
                                                           "Test/Muzzle fire",
                                                           "Test/UI particles",
                                                           "Test/Explosion"
                                                       };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] GameModeName = {
                                                           Brarorix.Top.Global.GameMode.GameModeType.None,
                                                           Brarorix.Top.Global.GameMode.GameModeType.Tutorial,
                                                           Brarorix.Top.Global.GameMode.GameModeType.GlobalGame,
                                                           Brarorix.Top.Global.GameMode.GameModeType.AssaultMission
                                                       };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] BaseSceneNames = {
                                                             "Menu",
                                                             "Shop",
                                                             "Mission0",
                                                             "TutorialMission",
                                                         };       
        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] LocationSceneNames = {
                                                                 "SkyscraperCity",
                                                             };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] QuestName = {
                                                        "Tutorial/TutorialQuest",
                                                        
                                                        //Main
                                                        "MainLine0/QuestA0",
                                                        "MainLine0/Quest0",
                                                        "MainLine0/Quest1",
                                                        "MainLine0/Quest2",
                                                        //Incidental
                                                        "IncidentalLine0/Quest0",
                                                        "IncidentalLine0/Quest1",
                                                        "IncidentalLine0/Quest2",
                                                        "IncidentalLine1/Quest0",
                                                        "IncidentalLine1/Quest1",
                                                        "IncidentalLine1/Quest2",
                                                        "IncidentalLine2/Quest0",
                                                        "IncidentalLine2/Quest1",
                                                        "IncidentalLine2/Quest2",
                                                        "IncidentalLine3/Quest0",
                                                        "IncidentalLine3/Quest1",
                                                        "IncidentalLine3/Quest2",
                                                        //Repeatable:
                                                        "Repeatable/ParkMassacre",
                                                        "Repeatable/HospitalMassacre",
                                                        //Aerostat:
                                                        "AerostatLine0/Quest0",
                                                        "AerostatLine0/Quest1",
                                                        //Test lines:
                                                        "TestLine1/Quest1",
                                                        "TestLine1/Quest2",
                                                        "TestLine2/Quest1",
                                                        "TestLine2/Quest2",
                                                        // Other:
                                                        "None",
                                                    };

        /// <summary>
        /// Don't modify order
        /// </summary>
        public static readonly string[] PickupName = {
                                                        "Pickup/Weapon/Glock",
                                                        "Pickup/Weapon/AK-47",
                                                        
                                                        //Ammo
                                                        "Pickup/Ammo/9mm",
                                                        "Pickup/Ammo/5.56mm",
                                                        "Pickup/Ammo/12cal",

                                                        //Currency
                                                        "Pickup/Currency/Money",
                                                        
                                                        "Pickup/Quest/Notebook"
                                                    };
        // Don't modify order

        public static readonly string[] ShopPreviewAnim =
        {
                                                            "None",
                                                            "General",
                                                            "Hats",
                                                            "Jacket",
                                                            "Pants",
                                                            "Melee",
                                                            "Pistols",
                                                            "Rifle",
                                                            "RPG",
                                                            "WeaponBoost",
                                                            "Defence",
                                                            "Stamina"
                                                        };

        /// <summary>
        /// Thirteen flat names with no category prefix, unlike most tags in this class, at indices
        /// 0 (Cheer) to 12 (RedOdyssey). Code that expects a slash-separated path will not find one
        /// in these entries.
        /// </summary>
        public static readonly string[] VehicleColorsName =
        {
                                                             "Cheer",
                                                             "Warm",
                                                             "Exciting",
                                                             "Impulse",
                                                             "Love",
                                                             "Intense",
                                                             "Wealth",
                                                             "Royalty",
                                                             "Secure",
                                                             "Nature",
                                                             "Tranquil",
                                                             "VipDonatelloSport",
                                                             "RedOdyssey"
                                                        };

        /// <summary>
        /// Nine tags. The first, Menu/Continue at index 0, sits under Menu/, while the other eight
        /// are under Tutorial/. Filtering by the Tutorial/ prefix therefore yields indices 1 to 8,
        /// from Tutorial/Movement to Tutorial/GetOutFromCar, and leaves out index 0.
        /// </summary>
        public static readonly string[] TutorialUIElements =
        {
                                                            "Menu/Continue",
                                                            "Tutorial/Movement",
                                                            "Tutorial/Fight",
                                                            "Tutorial/OpenWeaponSelector",
                                                            "Tutorial/SelectGlock",
                                                            "Tutorial/Shoot",
                                                            "Tutorial/GetInCar",
                                                            "Tutorial/Driving",
                                                            "Tutorial/GetOutFromCar"
                                                        };

        /// <summary>
        /// Five flat names with no prefix, at indices 0 (Standard) to 4 (Gangster). Because
        /// Standard is first, index 0 or a default-initialised int index refers to it.
        /// </summary>
        public static readonly string[] PedestrianAnimationSet = {
                                                                     "Standard",
                                                                     "Phone",
                                                                     "Smoke",
                                                                     "Boxer",
                                                                     "Gangster"
                                                                 };

        /// <summary>
        /// Ten tags: four under PedestrianCop/ (Default, then Alarm1 to Alarm3, at indices 0 to 3),
        /// followed by six under PedestrianCasual/ (indices 4 to 9). The suffixes after the slash
        /// are the same, in the same order, as in TrafficSpawnSet. The same index therefore picks
        /// matching names in both arrays: index 2 is PedestrianCop/Alarm2 here and CarCop/Alarm2
        /// there.
        /// </summary>
        public static readonly string[] PedestrianSpawnSet = {
                                                                 "PedestrianCop/Default",
                                                                 "PedestrianCop/Alarm1",
                                                                 "PedestrianCop/Alarm2",
                                                                 "PedestrianCop/Alarm3",
                                                                 "PedestrianCasual/Casual1",
                                                                 "PedestrianCasual/Casual2",
                                                                 "PedestrianCasual/Casual3",
                                                                 "PedestrianCasual/Nigga",
                                                                 "PedestrianCasual/Asian",
                                                                 "PedestrianCasual/Military",
                                                             };
        
        /// <summary>
        /// Mirrors PedestrianSpawnSet, with CarCop/ and CarCasual/ in place of the pedestrian
        /// prefixes. The index pairing between the two arrays holds only while both keep the same
        /// length and order. For example, index 4 is CarCasual/Casual1 here and
        /// PedestrianCasual/Casual1 there; an entry added to only one array would break that
        /// pairing for every later index.
        /// </summary>
        public static readonly string[] TrafficSpawnSet = {
                                                              "CarCop/Default",
                                                              "CarCop/Alarm1",
                                                              "CarCop/Alarm2",
                                                              "CarCop/Alarm3",
                                                              "CarCasual/Casual1",
                                                              "CarCasual/Casual2",
                                                              "CarCasual/Casual3",
                                                              "CarCasual/Nigga",
                                                              "CarCasual/Asian",
                                                              "CarCasual/Military",
                                                          };

        
        /// <summary>
        /// Two flat config names: Aim at index 0 and Ragdoll at index 1.
        /// </summary>
        public static readonly string[] ThirdPersonCameraConfig = {
                                                                      "Aim",
                                                                      "Ragdoll"
                                                                  };
        
        /// <summary>
        /// A one-entry array: index 0 is Default, and any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static readonly string[] FreeFallCameraConfig = {
                                                                   "Default"
                                                               };
    }
}
