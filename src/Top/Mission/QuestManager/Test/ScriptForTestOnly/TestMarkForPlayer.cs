/*
 * Empty marker component used to find the player object; the mocked positions read its transform.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Test.ScriptForTestOnly
{
    public class TestMarkForPlayer : MonoBehaviour
    {
    }
}
