/*
 * Bundles one quest's map entry: its map info, quest id, icon, world position, numeric id and
 * Quest instance.
 */
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.Map;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager
{
    public struct MapQuest
    {
        public IBaseMapInfo MapInfo;

        public string QuestId;

        public MapIconType MapIcon;

        public Vector3 Position;

        public int Id;

        public Quest QuestInstance;
    }
}
