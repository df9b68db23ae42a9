// Stand-in of the engine's player: the game's data assets (ScriptableObjects and prefabs that the
// scenes reference), built in code once, a few entries each, in the plainest form; art is blank.
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Items;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.LoadScene;
using NetworkResources = Brarorix.Top.Global.NetworkResources;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Sound.Radio;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.VFX;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static class GameData
    {
        private static ScenesDatabase scenes;
        private static GameObject mannequin;

        public static ScenesDatabase Scenes => scenes ?? (scenes = BuildScenes());

        private static ScenesDatabase BuildScenes()
        {
            var database = Asset<ScenesDatabase>("ScenesDatabase");
            Set(database, "scenes", new[]
            {
                Scene("Global", SceneType.Menu), Scene("Menu", SceneType.Menu), Scene("Shop", SceneType.Shop),
                Scene("Mission0", SceneType.Mission), Scene("TutorialMission", SceneType.Mission), Scene("SkyscraperCity", SceneType.Location)
            });
            Set(database, "sceneLinks", new[]
            {
                Link("Tutorial", "TutorialMission"), Link("GlobalGame", "Mission0"), Link("Mission/Assault", "Mission0")
            });
            return database;
        }

        private static SceneContainer Scene(string name, SceneType type)
        {
            var map = new MapTexture();
            if (type == SceneType.Location)
            {
                map.Texture = Blank<Texture2D>(name);
                map.Size = new Vector2(1000f, 1000f);
            }
            return new SceneContainer { SceneName = name, SceneType = type, BundleName = "", MapTexture = map };
        }

        private static SceneLink Link(string gameMode, string mission)
        {
            return new SceneLink { GameMode = gameMode, MissionScene = mission, LocationScene = "SkyscraperCity" };
        }

        public static List<QualityConfig> QualityConfigs()
        {
            var configs = new List<QualityConfig>();
            // One config for each level the mission's FPS metric can pick (Low, Medium, High, Ultra, in that order).
            foreach (var (name, index, farClip, shaderLOD) in new[] { ("Quality/Low", 0, 300f, Brarorix.Shaders.ShaderLOD.LOW), ("Quality/Medium", 1, 600f, Brarorix.Shaders.ShaderLOD.MID),
                ("Quality/High", 2, 800f, Brarorix.Shaders.ShaderLOD.HIGH), ("Quality/Ultra", 3, 1000f, Brarorix.Shaders.ShaderLOD.ULTRA) })
            {
                var config = Asset<QualityConfig>(name);
                Set(config, "titleKey", name);
                Set(config, "analyticKey", name);
                Set(config, "unityQualitySettingsIndex", index);
                Set(config, "farClipPlane", farClip);
                Set(config, "maxShaderLOD", shaderLOD);
                Set(config, "screenSizeScale", 1f);
                configs.Add(config);
            }
            return configs;
        }

        /// <summary>An entry for each event type the game sends, named after it.</summary>
        public static AnalyticsEvents AnalyticsEvents()
        {
            var events = Asset<AnalyticsEvents>("AnalyticsEvents");
            var list = new List<AnalyticsEvent>();
            foreach (AnalyticsEventType type in Enum.GetValues(typeof(AnalyticsEventType)))
            {
                if (type != AnalyticsEventType.Disabled)
                {
                    // Event names are short numbered codes.
                    string code = "ev" + list.Count.ToString("D2");
                    list.Add(new AnalyticsEvent { Name = type.ToString(), Type = type, EventName = code, ValueName = "value", Value = "" });
                }
            }
            events.Events = list.ToArray();
            return events;
        }

        public static IAPDatabase IAPs()
        {
            var database = Asset<IAPDatabase>("IAPDatabase");
            database.IAPList = new List<SingleIAP>
            {
                IAP("Credits", IAPViewTab.Credits, IAPGroupType.None, "Currency/Money", 1000),
                IAP("Gems", IAPViewTab.Gems, IAPGroupType.None, "Currency/Gems", 50),
                IAP("StarterPack", IAPViewTab.Packages, IAPGroupType.OneTimeOffer, "Currency/Gems", 100)
            };
            return database;
        }

        private static SingleIAP IAP(string id, IAPViewTab tab, IAPGroupType group, string reward, int count)
        {
            return new SingleIAP
            {
                Id = id, NameKey = id, VewTab = tab, GroupType = group, SpecialOfferText = "", RequiredIAP = "", AnalyticId = id,
                ContentSprite = Blank<Sprite>(id), RewardList = new List<IAPReward> { new IAPReward { Reward = reward, Count = count } }
            };
        }

        /// <summary>Downloadable content: a bundle and a scene bundle that needs it, served on this machine.</summary>
        public static void Bundles(NetworkResources.NetworkResourcesManager manager)
        {
            manager.ContentBundles = new[] { new NetworkResources.ContentBundle { BundleName = "Test", BundleURL = "http://localhost/Bundles/Test" } };
            manager.SceneBundles = new[]
            {
                new NetworkResources.SceneBundle { BundleName = "TestSceneBundle", BundleURL = "http://localhost/Bundles/TestSceneBundle", ContentBundlesNames = new[] { "Test" } }
            };
        }

        public static Array DefaultEquips()
        {
            var type = NestedType(typeof(StorageManager), "DefaultEquip");
            var items = new[] { ("Currency/Money", 500, false), ("Currency/Gems", 5, false), ("Cloth/DefaultBody", 1, true), ("Cloth/DefaultArms", 1, true), ("Weapon/Bat", 1, true) };
            var equips = Array.CreateInstance(type, items.Length);
            for (int i = 0; i < items.Length; i++)
            {
                object equip = Activator.CreateInstance(type);
                Set(equip, "Name", items[i].Item1);
                Set(equip, "Count", items[i].Item2);
                Set(equip, "NeedEquip", items[i].Item3);
                equips.SetValue(equip, i);
            }
            return equips;
        }

        /// <summary>The catalogues: databases and the lone assets that have none.</summary>
        public static void FillDatabases(DatabaseManager manager)
        {
            var currencies = Database<CurrencyDatabase, CurrencyInfo>(
                Currency("Currency/Money"), Currency("Currency/Gems"), Currency("Currency/Level"), Currency("Currency/SkillPoints"));
            var ammo = Database<AmmoDatabase, AmmoInfo>(
                Shop(Info<AmmoInfo>("Ammo/9mm", "ammoName", ("clipSize", 12)), ShopCategory.Ammo, 10));
            var weapons = Database<WeaponDatabase, WeaponInfo>(
                Weapon<MeleeWeaponInfo>("Weapon/Bat", 0), Weapon<MeleeWeaponInfo>("Weapon/Knife", 50), Pistol("Weapon/Glock", 200),
                MissionData.Grenade(), MissionData.QuestWeapon(), MissionData.VehicleWeapon());
            var statTypes = Database<StatTypeDatabase, StatTypeInfo>(StatType(StatTypes.MaxHP, 100f, 200f),
                StatType(StatTypes.HPRegen, 1f, 5f), StatType("Stat/Pistol/Damage", 10f, 20f),
                // The mission's stats: each adds nothing until a skill or cloth raises it.
                StatType(StatTypes.MaxStamina, 0f, 100f), StatType(StatTypes.StaminaRegen, 10f, 20f), StatType(StatTypes.ArmorPower, 0f, 0.5f),
                StatType(StatTypes.SwimmingSpeed, 0f, 1f), StatType(StatTypes.MeleeDamage, 0f, 1f), StatType(StatTypes.PistolFireRate, 0f, 1f),
                StatType(StatTypes.PistolReloadSpeed, 0f, 1f), StatType(StatTypes.PistolClip, 0f, 1f), StatType(StatTypes.PistolMaxAmmo, 0f, 1f),
                StatType(StatTypes.CarSpeed, 0f, 1f), StatType(StatTypes.CarAcceleration, 0f, 1f), StatType(StatTypes.CarHealth, 0f, 100f),
                StatType(StatTypes.BulletsDefence, 0f, 0.5f), StatType(StatTypes.MeleeDefence, 0f, 0.5f), StatType(StatTypes.ExplosionDefence, 0f, 0.5f));
            var items = Database<ItemDatabase, ItemInfo>(Shop(Info<ItemInfo>("Item/SmallMedkit", "itemName", ("maxCount", 3)), ShopCategory.Items, 20));
            var skills = Database<StatSkillDatabase, StatSkillInfo>(Skill("Skill/MaxHP1", 1, 0.5f, 1), Skill("Skill/MaxHP2", 2, 1f, 2),
                Skill("Skill/MaxStamina1", 1, 0.5f, 1, StatTypes.MaxStamina), Skill("Skill/MaxStamina2", 2, 1f, 2, StatTypes.MaxStamina));
            var animations = Database<ShopPreviewAnimationsDatabase, ShopPreviewAnimationInfo>(Animation("General"), Animation("Pistols"));

            var databases = new List<ScriptableObject> { currencies, ammo, weapons, statTypes, skills, animations, items, MissionData.Pickups(), MissionData.Ambient(), VehicleData.Vehicles() };
            databases.AddRange(PeopleData.Databases());
            Set(manager, "databases", databases);
            Set(manager, "infos", new List<ScriptableObject>
            {
                Cloth("Cloth/DefaultBody", ShopCategory.DefaultCloth, 0, 0.1f), Cloth("Cloth/DefaultArms", ShopCategory.DefaultCloth, 0, 0f, ClothesSlot.Arms),
                Cloth("Cloth/Jacket", ShopCategory.Body, 100, 0.2f, ClothesSlot.Body, ClothesSlot.Arms),
                Shop(Cloth("Cloth/Crown", ShopCategory.Head, 0, 0f, ClothesSlot.Head), ShopCategory.Head, 30, "Currency/Gems"),
                Radio("Turn off"), Radio("Radio/Rock", "Rock1", "Rock2"), Radio("Radio/Jazz", "Jazz1")
            });
        }

        /// <summary>A station with its tracks, blank clips of a minute.</summary>
        private static RadioStationInfo Radio(string name, params string[] tracks)
        {
            var clips = new List<AudioClip>();
            foreach (var track in tracks)
            {
                clips.Add(AudioClip.Create(track, 60000, 1, 1000, false));
            }
            return Info<RadioStationInfo>(name, "stationName", ("logo", Blank<Sprite>(name)), ("audioClips", clips));
        }

        private static RangeWeaponInfo Pistol(string name, int price)
        {
            var pistol = Info<RangeWeaponInfo>(name, "weaponName", ("weaponType", WeaponType.Range), ("weaponSlot", WeaponSlot.Pistol),
                ("damage", 10f), ("damageStat", "Stat/Pistol/Damage"), ("gameplayModelPrefab", MissionData.WeaponModel(name)), ("ammoType", "Ammo/9mm"),
                ("fireRateStat", StatTypes.PistolFireRate), ("reloadSpeedStat", StatTypes.PistolReloadSpeed), ("cartridgeClipSizeStat", StatTypes.PistolClip),
                ("maxAmmoStat", StatTypes.PistolMaxAmmo),
                ("maxAmmo", 120), ("cartridgeClipSize", 12), ("fireRate", 4f), ("reloadSpeed", 1f), ("maxRange", 50f), ("bulletsCount", 1),
                ("shopPreviewAnim", "Pistols"));
            return Shop(MissionData.Aimed(pistol), ShopCategory.Pistols, price);
        }

        private static TDatabase Database<TDatabase, TInfo>(params TInfo[] entries) where TDatabase : Database<TInfo> where TInfo : IInfo
        {
            var database = Asset<TDatabase>(typeof(TDatabase).Name);
            Set(database, "entities", new List<TInfo>(entries));
            return database;
        }

        private static T Info<T>(string name, string nameField, params (string Field, object Value)[] fields) where T : ScriptableObject
        {
            var info = Asset<T>(name);
            Set(info, nameField, name);
            foreach (var (field, value) in fields)
            {
                Set(info, field, value);
            }
            return info;
        }

        private static T Shop<T>(T info, ShopCategory category, int price, string currency = "Currency/Money") where T : ShopItemInfo
        {
            Set(info, "shopCategory", category);
            Set(info, "currencyPrice", price);
            Set(info, "currencyName", currency);
            Set(info, "titleKey", info.name);
            Set(info, "descriptionKey", info.name + "/Description");
            Set(info, "icon", Blank<Sprite>(info.name));
            return info;
        }

        private static CurrencyInfo Currency(string name)
        {
            return Info<CurrencyInfo>(name, "currencyName", ("titleKey", name), ("icon", Blank<Sprite>(name)));
        }

        private static T Weapon<T>(string name, int price) where T : WeaponInfo
        {
            var weapon = Info<T>(name, "weaponName", ("weaponType", WeaponType.Melee), ("weaponSlot", WeaponSlot.Melee),
                ("damage", 10f), ("damageStat", StatTypes.MeleeDamage), ("gameplayModelPrefab", MissionData.WeaponModel(name)),
                ("meleeFightMoveInfos", new[] { MissionData.Swing() }));
            return Shop(weapon, ShopCategory.Melee, price);
        }

        /// <summary>A cloth on the Body slot or on the slots given, adding maxHP to the MaxHP argument.</summary>
        private static ClothesInfo Cloth(string name, ShopCategory category, int price, float maxHP = 0f, params ClothesSlot[] slots)
        {
            var upgrade = Set(new StatsUpgrade(), "statName", StatTypes.MaxHP);
            var cloth = Info<ClothesInfo>(name, "clothesName", ("clothesType", ClothesType.Clothes),
                ("occupiedSlots", slots.Length > 0 ? slots : new[] { ClothesSlot.Body }), ("riggedModelPrefab", RiggedModel(name)),
                ("statsUpgrade", maxHP != 0f ? new[] { Set(upgrade, "modifier", maxHP) } : new StatsUpgrade[0]));
            return Shop(cloth, category, price);
        }

        /// <summary>A cloth's model: a renderer with a blank mesh named after the cloth.</summary>
        private static GameObject RiggedModel(string name)
        {
            var model = Prefab(name, typeof(SkinnedMeshRenderer));
            model.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { name = name };
            // Clothes share the player's skin material, so the mission combines them into one mesh.
            model.GetComponent<SkinnedMeshRenderer>().sharedMaterial = MissionData.SkinMaterial;
            return model;
        }

        private static StatTypeInfo StatType(string name, float from, float to)
        {
            return Info<StatTypeInfo>(name, "statName", ("titleKey", name), ("valueCurve", AnimationCurve.Linear(0f, from, 1f, to)));
        }

        private static StatSkillInfo Skill(string name, int level, float increase, int price, string stat = null)
        {
            var skill = Info<StatSkillInfo>(name, "statSkillName", ("statTypeName", stat ?? StatTypes.MaxHP), ("statLvl", level), ("increaseArg", increase));
            return Shop(skill, ShopCategory.SkillPower, price, "Currency/SkillPoints");
        }

        private static ShopPreviewAnimationInfo Animation(string name)
        {
            var animation = new ShopPreviewAnimationInfo();
            Set(animation, "animationName", name);
            Set(animation, "animation", Blank<AnimationClip>(name));
            return animation;
        }

        public static List<SoundManager.SoundEntry> Sounds()
        {
            return new List<SoundManager.SoundEntry>
            {
                Sound(SoundType.MenuMusic, SoundChannel.Music, true, 120f),
                Sound(SoundType.ButtonClick, SoundChannel.Effect, false, 0.2f),
                Sound(MissionData.AmbientSounds[0], SoundChannel.Sound, true, 60f), Sound(MissionData.AmbientSounds[1], SoundChannel.Sound, true, 60f),
                Sound(MissionData.AmbientSounds[2], SoundChannel.Sound, true, 60f),
                // A quest's end and a prop knocked loose.
                Sound("Quest/Complete", SoundChannel.Effect, false, 1f), Sound("Quest/Fail", SoundChannel.Effect, false, 1f),
                Sound("Environment/PlasticHit", SoundChannel.Effect, false, 0.5f),
                // A walker's step and hits on bodies.
                Sound("Move/Human", SoundChannel.Effect, false, 0.3f), Sound("Hit/Bullet/Body", SoundChannel.Effect, false, 0.3f),
                Sound("Hit/Melee/Body", SoundChannel.Effect, false, 0.3f),
                // The player's own: warning loops, swimming, death, a swing.
                Sound("Player/HealthLow", SoundChannel.Effect, true, 2f), Sound("Player/StaminaLow", SoundChannel.Effect, true, 2f),
                Sound("Player/Swim", SoundChannel.Effect, true, 2f), Sound("Player/Death", SoundChannel.Effect, false, 2f),
                Sound("Attack/Melee", SoundChannel.Effect, false, 0.3f),
                // A vehicle's crash, light or hard, and a balloon's rope shot.
                Sound("Hit/Car/Light", SoundChannel.Effect, false, 0.5f), Sound("Hit/Car/Hard", SoundChannel.Effect, false, 0.5f),
                Sound("Attack/Aerostat/ShootRope", SoundChannel.Effect, false, 0.5f),
                // An explosion's blast.
                Sound(SoundType.FireExplosion, SoundChannel.Effect, false, 1f)
            };
        }

        private static SoundManager.SoundEntry Sound(string type, SoundChannel channel, bool loop, float seconds)
        {
            // An active source prefab, as the asset is: the manager's copies play without being switched on.
            var source = Prefab(type, typeof(AudioSource));
            source.SetActive(true);
            return new SoundManager.SoundEntry
            {
                Type = type, Channel = channel, Loop = loop, InitialCount = 1,
                Clips = new[] { AudioClip.Create(type, (int)(seconds * 1000), 1, 1000, false) },
                SourcePrefab = source.GetComponent<AudioSource>()
            };
        }

        public static BaseVFX[] Effects()
        {
            return new BaseVFX[]
            {
                Effect<SimplePointEffect>(VisualEffectType.ElectricSparks), Effect<SimplePointEffect>(VisualEffectType.ExplosionFire),
                // Aimed along a hit: a prop knocked loose or a struck car, a body, the ground, metal; a swimmer's splash, a balloon's rope.
                Effect<SimpleDirectedEffect>(VisualEffectType.DirectedSparks), Effect<SimpleDirectedEffect>(VisualEffectType.HitBlood),
                Effect<SimpleDirectedEffect>(VisualEffectType.HitDust), Effect<SimpleDirectedEffect>(VisualEffectType.HitSparks),
                Effect<SimpleDirectedEffect>(VisualEffectType.SwimWaterEffect), Effect<SimpleDirectedEffect>(VisualEffectType.RopeBreakEffect),
                // On the player leveling up, on a damaged vehicle.
                Effect<SimpleParentedEffect>(VisualEffectType.LevelUpPlayer), Effect<SimpleParentedEffect>(VisualEffectType.VehicleLightSmoke)
            };
        }

        /// <summary>An effect of the type that lives a second: a blank particle system.</summary>
        private static T Effect<T>(string type) where T : BaseVFX
        {
            var effect = Asset<T>(type);
            Set(effect, "effectType", type);
            var particles = Prefab(type, typeof(ParticleSystem), typeof(SimplePSController));
            Set(effect, "rendererControllerPrefab", Set(particles.GetComponent<SimplePSController>(), "ParticleSystem", particles.GetComponent<ParticleSystem>()));
            Set(effect, "lifeTime", 1f);
            Set(effect, "oneshot", true);
            return effect;
        }

        /// <summary>The map's marks: for each icon type but None a blank white sprite in each state (the icon's named by its type),
        /// an arrow when offscreen.</summary>
        public static Array MapSpritePacks()
        {
            var flags = System.Reflection.BindingFlags.NonPublic;
            var packType = typeof(MapManager).GetNestedType("MapSpritePack", flags);
            var spriteType = typeof(MapManager).GetNestedType("MapSprite", flags);
            var states = Enum.GetValues(typeof(MapManager).GetNestedType("SpriteState", flags));
            var iconTypes = Array.FindAll((MapIconType[])Enum.GetValues(typeof(MapIconType)), type => type != MapIconType.None);
            var packs = Array.CreateInstance(packType, iconTypes.Length);
            for (int i = 0; i < iconTypes.Length; i++)
            {
                var sprites = Array.CreateInstance(spriteType, states.Length);
                for (int j = 0; j < states.Length; j++)
                {
                    object sprite = Activator.CreateInstance(spriteType);
                    Set(sprite, "State", states.GetValue(j));
                    var state = states.GetValue(j).ToString();
                    Set(sprite, "Sprite", Blank<Sprite>(iconTypes[i] + (state == "Icon" ? "" : state)));
                    Set(sprite, "Color", Color.white);
                    Set(sprite, "ExtraColors", new Color[0]);
                    sprites.SetValue(sprite, j);
                }
                object pack = Activator.CreateInstance(packType);
                Set(pack, "Type", iconTypes[i]);
                Set(pack, "Sprites", sprites);
                Set(pack, "ArrowWhenOffscreen", true);
                packs.SetValue(pack, i);
            }
            return packs;
        }

        /// <summary>The preview mannequin: an animator and a slot per clothes slot.</summary>
        public static GameObject Mannequin()
        {
            if (mannequin != null)
            {
                return mannequin;
            }

            mannequin = Prefab("Mannequin", typeof(BoxCollider), typeof(Animator), typeof(ShopMannequin));
            var shopMannequin = mannequin.GetComponent<ShopMannequin>();
            Set(shopMannequin, "animator", mannequin.GetComponent<Animator>());
            var slotType = typeof(ShopMannequin.SlotObjects);
            var slots = new List<ShopMannequin.SlotObjects>();
            foreach (ClothesSlot slot in new[] { ClothesSlot.Body, ClothesSlot.Head })
            {
                var place = Object(slot.ToString(), mannequin.transform, typeof(SkinnedMeshRenderer));
                slots.Add(new ShopMannequin.SlotObjects { Slot = slot, Placeholder = place.transform, Renderer = place.GetComponent<SkinnedMeshRenderer>() });
            }
            Set(shopMannequin, "slots", slots);
            return mannequin;
        }
    }
}
