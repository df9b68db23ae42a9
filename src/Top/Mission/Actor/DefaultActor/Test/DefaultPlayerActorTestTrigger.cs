/*
 * Flags itself once any collider enters it; the tests poll IsTriggered to end their loops.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class DefaultPlayerActorTestTrigger : MonoBehaviour
    {
        public bool IsTriggered;

        public void OnTriggerEnter(Collider col)
        {
            IsTriggered = true;
        }
    }
}
