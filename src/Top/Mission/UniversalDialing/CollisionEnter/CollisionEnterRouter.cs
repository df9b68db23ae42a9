/*
 * Passes a child collider's OnCollisionEnter on to the receiver assigned from outside. With no
 * receiver set, the collision is dropped.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.CollisionEnter
{
    public class CollisionEnterRouter : MonoBehaviour, ICollisionEnter
    {
        public                   ICollisionEnter CollisionEnterReciever { private get; set; }

        public void OnCollisionEnter(Collision collision)
        {
            CollisionEnterReciever?.OnCollisionEnter(collision);
        }
    }
}
