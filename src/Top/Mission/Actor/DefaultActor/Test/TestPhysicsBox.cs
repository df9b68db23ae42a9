/*
 * On a collision it finds the scene's DefaultPlayerActor and reports the collision through
 * OnPlayerCollisionEnter with 0 and 0 as its first arguments, unless collided is set.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor.Test
{
    public class TestPhysicsBox : MonoBehaviour
    {
        private bool collided;

        private void OnCollisionEnter(Collision collision)
        {
            if(collided)
            {
                return;
            }

            FindObjectOfType<DefaultPlayerActor>().OnPlayerCollisionEnter(0, 0, collision);
        }
    }
}
