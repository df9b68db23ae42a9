/*
 * Property info for collecting; besides Income and Period it carries IsAvailableToCollect, which
 * BasePropertyMapInfoPanel does not read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public struct PropertyCollectMapInfo : IPropertyMapInfo
    {
        public string Name { get; set; }
        public Sprite IconSprite { get; set; }
        public string Description { get; set; }

        public int Income { get; set; }
        public float Period { get; set; }

        public bool IsAvailableToCollect { get; set; }
    }
}
