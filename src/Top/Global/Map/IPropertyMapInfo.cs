/*
 * Extends map info with an int income and a float period.
 */
using Brarorix.Top.Mission.QuestManager;
using UnityEngine;

namespace Brarorix.Top.Global.Map
{
    public interface IPropertyMapInfo : IBaseMapInfo
    {
        int Income { get; set; }
        float Period { get; set; }
    }
}
