/*
 * Test double for the collision manager that counts every CollisionEnter call and keeps the last
 * other ID that is not -1. It claims only the linked DummyPresenter's ID, so the dialer routes
 * that object's collisions here.
 */
namespace Brarorix.Top.Mission.UniversalDialing.Test {
    using CollisionEnter;
    using RuntimeID;
    using UnityEngine;

    public class CollisionEnterManagerTest : MonoBehaviour, ICollisionEnterManager {

        public DummyPresenter myObject;
        
        public int receiveCount { get; set; }
        public int otherIDRecieved { get; set; }
        
        public void CollisionEnter(int ownerID, int otherID, Collision collision) {
            receiveCount++;
            // -1 means the other object had no IWithID at its root, so the last real ID is kept.
            if (otherID != -1) otherIDRecieved = otherID;
        }

        public bool IsContainsID(int id) {
            return id == myObject.id;
        }
    }
}
