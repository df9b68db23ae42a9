using Brarorix.Top.Mission.Tutorial;
using UnityEngine;

namespace Brarorix.Concept.Global.Tutorial.Test
{
    /// <summary>
    /// Scene object of the tutorial test scene: its agents in step order and the view's pointer.
    /// </summary>
    public class TutorialManagerTestStuff : MonoBehaviour
    {
        public BaseTutorialAgent[] Agents;
        public Transform Pointer;
    }
}
