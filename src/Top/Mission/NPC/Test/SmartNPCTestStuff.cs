using UnityEngine;

namespace Brarorix.Top.Mission.NPC.Test
{
    /// <summary>
    /// Scene object of the NPC tests: presenters and their controllers, matched by index.
    /// </summary>
    public class SmartNPCTestStuff : MonoBehaviour
    {
        public SmartNPCPresenter[] Presenters;
        public NPCController[] Controllers;
    }
}
