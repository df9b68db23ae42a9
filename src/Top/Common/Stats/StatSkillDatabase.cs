/*
 * Adds an editor Create menu entry for a Database asset holding StatSkillInfo entries.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.Stats
{
    [CreateAssetMenu(fileName = "StatSkillDatabase", menuName = "Databases/StatSkillDatabase", order = 0)]
    public class StatSkillDatabase : Database<StatSkillInfo>
    {
    }
}
