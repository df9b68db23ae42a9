/*
 * Property info for buying; the property panel reads Income and Period through IPropertyMapInfo,
 * while Price is reachable only on the struct.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public struct PropertyBuyMapInfo : IPropertyMapInfo
    {
        public string Name { get; set; }
        public Sprite IconSprite { get; set; }
        public string Description { get; set; }

        public int Income { get; set; }
        public float Period { get; set; }

        public int Price { get; set; }
    }
}
