/*
 * Shared map entry data: a settable name, an icon Sprite and a description.
 */
using Brarorix.Top.Mission.QuestManager;
using UnityEngine;

namespace Brarorix.Top.Global.Map
{
    public interface IBaseMapInfo
    {
        string Name { get; set; }
        Sprite IconSprite { get; set; }
        string Description { get; set; }
    }
}
