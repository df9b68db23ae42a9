/*
 * A test component whose public field values the tests read back from bundled prefabs and scenes.
 */
using UnityEngine;

namespace Brarorix.Top.Global.NetworkResources.Test
{
    public class NetworkResourcesTestChecker : MonoBehaviour
    {
        public int TestInt;

        public string TestString;

        public GameObject TestGameObjectLink;

        public int GetInt()
        {
            return TestInt;
        }
    }
}
