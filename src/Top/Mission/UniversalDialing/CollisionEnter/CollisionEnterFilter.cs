/*
 * Forwards a collision to the collision enter manager dialed for an ID, at most once per other
 * object per physics step. The contact list is cleared whenever Time.fixedTime advances.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.CollisionEnter
{
    public class CollisionEnterFilter
    {
        private          List<Transform> lastContacts = new List<Transform>(10);
        private          float           lastFixedTime        = float.MinValue;

        public void Send(int ID, int otherID, Collision collision, IUniversalDialer universalDialer)
        {
            if (Time.fixedTime > lastFixedTime)
            {
                lastFixedTime = Time.fixedTime;
                lastContacts.Clear();
            }

            // Using the root transform makes all child colliders of one object count as a single
            // contact. Several colliders touching the same body in one step therefore produce one
            // call.
            Transform contacted = collision.transform.root;

            if (!lastContacts.Contains(contacted))
            {
                lastContacts.Add(contacted);
                ICollisionEnterManager manager = universalDialer.Dial<ICollisionEnterManager>(ID);
                manager.CollisionEnter(ID, otherID, collision);
            }
        }
    }
}
