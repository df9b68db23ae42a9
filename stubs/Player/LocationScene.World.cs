// Stand-in of the engine's player: SkyscraperCity's world objects (see LocationScene.cs): the map's
// static icons.
using Brarorix.Top.Common.Map;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class LocationScene
    {
        /// <summary>Where the static map icons stand: the player's home, a helicopter and a tank place.</summary>
        public static readonly (MapIconType Type, Vector3 Position)[] StaticIcons =
        {
            (MapIconType.PlayerHome, new Vector3(-30f, 0f, -45f)), (MapIconType.HelicopterPlace, new Vector3(-150f, 0f, 150f)),
            (MapIconType.TankPlace, new Vector3(150f, 0f, -150f))
        };

        /// <summary>The map's static icons, each at its own place.</summary>
        private static void BuildMapIcons()
        {
            var helper = Add<StaticMapIconsHelper>("StaticMapIconsHelper");
            helper.StaticIcons = System.Array.ConvertAll(StaticIcons, icon =>
            {
                var place = Object(icon.Type + "Place", helper.transform).transform;
                place.position = icon.Position;
                return new StaticMapIcon { IconType = icon.Type, IconPlace = place };
            });
        }
    }
}
