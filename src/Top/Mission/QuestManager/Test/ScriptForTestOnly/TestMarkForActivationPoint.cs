/*
 * Empty marker component; the test counts these with FindObjectsOfType to track activation points.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Test.ScriptForTestOnly
{
    public class TestMarkForActivationPoint : MonoBehaviour
    {
    }
}
