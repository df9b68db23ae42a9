// Stand-in of the engine's player: the location SkyscraperCity, loaded additively beside a mission,
// built in code: its lights and map icons, the ground and a wall, water, pickup spawners and the
// player's spawn, all inside the mission's sector grid.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Global.Light;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.DangerArea;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.PDOManager;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.SemiStaticBatching;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class LocationScene
    {
        public static void Build()
        {
            BuildMapIcons();
            var helper = Add<LocationLightsHelper>("LocationLightsHelper");
            var light = Add<Light>("Sun", helper.transform);
            var entry = Nested<LocationLightsHelper>("LocationLight");
            Set(entry, "lightInstance", light);
            var lights = Array.CreateInstance(entry.GetType(), 1);
            lights.SetValue(entry, 0);
            Set(helper, "lights", lights);

            // The ground: its top at height 0 over the whole sector grid, around the pool's basin, but
            // for a shore 5 m deep along the pool's north side, its top below where a swimmer floats.
            var ground = new GameObject("Ground");
            ground.layer = LayerMask.NameToLayer("Default");
            var net = MissionScene.SectorNet;
            Box("West", ground.transform, new Vector3(net.min.x, -1f, net.min.z), new Vector3(Pool.min.x, 0f, net.max.z));
            Box("East", ground.transform, new Vector3(Pool.max.x, -1f, net.min.z), new Vector3(net.max.x, 0f, net.max.z));
            Box("South", ground.transform, new Vector3(Pool.min.x, -1f, net.min.z), new Vector3(Pool.max.x, 0f, Pool.min.z));
            Box("Shore", ground.transform, new Vector3(Pool.min.x, -2f, Pool.max.z), new Vector3(Pool.max.x, Shore, Pool.max.z + 5f));
            Box("North", ground.transform, new Vector3(Pool.min.x, -1f, Pool.max.z + 5f), new Vector3(Pool.max.x, 0f, net.max.z));
            Box("PoolFloor", ground.transform, new Vector3(Pool.min.x, Pool.min.y - 1f, Pool.min.z), new Vector3(Pool.max.x, Pool.min.y, Pool.max.z));

            var wall = Add<BoxCollider>("Wall");
            wall.size = new Vector3(20f, 10f, 1f);
            wall.transform.position = MissionScene.PlayerStart + new Vector3(0f, 5f, 30f);

            new GameObject("PlayerSpawn").transform.position = MissionScene.PlayerStart;

            BuildWater();
            BuildPickups();
            BuildDangerArea();
            BuildPedestrianRoads();
            BuildCarRoads();
            BuildProps();
            BuildBatching();
        }

        /// <summary>The pool east of the spawn: its basin 3 deep, the water's top 0.5 above the ground.</summary>
        private static readonly Bounds Pool = new Bounds(MissionScene.PlayerStart + new Vector3(60f, -1f, 0f), new Vector3(20f, 3f, 20f));

        /// <summary>The top of the pool's shore: below the swimmer, who floats 1.2 under the water's top,
        /// so he swims out onto it.</summary>
        public const float Shore = -1.2f;

        /// <summary>A box collider of the layer Default spanning min to max.</summary>
        private static BoxCollider Box(string name, Transform parent, Vector3 min, Vector3 max)
        {
            var box = Add<BoxCollider>(name, parent);
            box.transform.position = (min + max) * 0.5f;
            box.size = max - min;
            return box;
        }

        /// <summary>The pool's water volume, with its surface and underwater looks.</summary>
        private static void BuildWater()
        {
            var water = Add<WaterHelper>("WaterHelper");
            var volume = Object("WaterVolume", water.transform, typeof(MeshFilter), typeof(MeshRenderer));
            volume.transform.position = Pool.center;
            volume.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = "WaterVolume", bounds = new Bounds(Vector3.zero, Pool.size) };
            Set(water, "helpers", new[] { volume });
            Set(water, "waterObjects", new[]
            {
                new WaterObject { Type = WaterObjectType.TopWater, GameObject = Object("WaterSurface", water.transform) },
                new WaterObject { Type = WaterObjectType.UnderWater, GameObject = Object("Underwater", water.transform) }
            });
        }

        /// <summary>Two spawners near the player's spawn: money and ammo.</summary>
        private static void BuildPickups()
        {
            var helper = Add<PickupSpawnerHelper>("PickupSpawnerHelper");
            var money = Add<PickupSpawner>("MoneySpawner", helper.transform);
            money.PickupName = "Pickup/Money";
            money.Amount = 50;
            money.RespawnTime = 30f;
            money.transform.position = MissionScene.PlayerStart + new Vector3(10f, 0.5f, 10f);
            var ammo = Add<PickupSpawner>("AmmoSpawner", helper.transform);
            ammo.PickupName = "Pickup/Ammo9mm";
            ammo.Amount = 12;
            ammo.RespawnTime = 30f;
            ammo.transform.position = MissionScene.PlayerStart + new Vector3(-10f, 0.5f, 10f);
            helper.PickupSpawners = new[] { money, ammo };
        }

        /// <summary>A gangsters' yard north-west of the spawn.</summary>
        private static void BuildDangerArea()
        {
            var helper = Add<DangerAreaHelper>("DangerAreaHelper");
            helper.Areas = new List<DangerArea> { new DangerArea { Center = new Vector3(-100f, 5f, 100f), Size = new Vector3(40f, 20f, 40f), FractionOwner = FractionType.Gangster } };
        }

        /// <summary>Four props that turn dynamic when hit, two near the spawn.</summary>
        private static void BuildProps()
        {
            var helper = Add<PDOHelper>("PDOHelper");
            var mesh = new Mesh { name = "Crate", bounds = new Bounds(Vector3.zero, Vector3.one) };
            var material = new Material((Shader)null) { name = "Crate" };
            helper.PseudoDynObjects = new[] { new Vector3(5f, 0.5f, 5f), new Vector3(-5f, 0.5f, 5f), new Vector3(120f, 0.5f, 120f), new Vector3(-120f, 0.5f, -120f) }
                .Select((position, i) =>
                {
                    var prop = Object("Crate" + i, helper.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
                    prop.transform.position = position;
                    prop.GetComponent<MeshFilter>().sharedMesh = mesh;
                    prop.GetComponent<MeshRenderer>().sharedMaterial = material;
                    var pdo = MissionScene.Own<PseudoDynamicObject>(prop);
                    var effect = new PDOEffect { OnTurnDynamicVFXType = VisualEffectType.DirectedSparks, OnTurnDynamicSound = "Environment/PlasticHit", OnTurnDynamicVFXPlace = prop.transform };
                    Set(pdo, "onTurnDynamicEffects", new[] { effect });
                    return pdo;
                }).ToArray();
        }

        /// <summary>Static scenery batched at load: three objects for the whole city (two of one
        /// material) and four by sector, in two sectors.</summary>
        private static void BuildBatching()
        {
            var helper = Add<SemiStaticBatchingHelper>("SemiStaticBatchingHelper");
            var stone = new Material((Shader)null) { name = "Stone" };
            var glass = new Material((Shader)null) { name = "Glass" };
            GameObject Piece(string name, Vector3 position, Material material)
            {
                var piece = Object(name, helper.transform, typeof(MeshFilter), typeof(MeshRenderer));
                piece.transform.position = position;
                piece.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = name, vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
                piece.GetComponent<MeshRenderer>().sharedMaterial = material;
                return piece;
            }
            helper.StaticGlobal = new[] { Piece("Tower1", new Vector3(30f, 0f, 60f), stone), Piece("Tower2", new Vector3(-30f, 0f, 60f), stone),
                Piece("Bridge", new Vector3(0f, 0f, -80f), glass) };
            helper.SectorStaticObjects = new[] { Piece("Bench1", new Vector3(-10f, 0f, -10f), stone), Piece("Bench2", new Vector3(-12f, 0f, -12f), stone),
                Piece("Kiosk1", new Vector3(200f, 0f, 200f), glass), Piece("Kiosk2", new Vector3(210f, 0f, 210f), glass) };
        }
    }
}
