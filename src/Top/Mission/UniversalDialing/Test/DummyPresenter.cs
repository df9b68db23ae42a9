/*
 * Test object that reports its own collisions. On each Unity collision it reads the other object's
 * ID from its root and sends both IDs through a CollisionEnterFilter to the dialer bean from the
 * scene context.
 */
namespace Brarorix.Top.Mission.UniversalDialing.Test {
    using CollisionEnter;
    using Injectro.Core;
    using RuntimeID;
    using UnityEngine;

    public class DummyPresenter : MonoBehaviour, IWithID, ICollisionEnter {
        
        public int id;
        public int ID => id;

        private CollisionEnterFilter collisionEnterFilter = new CollisionEnterFilter();

        public void OnCollisionEnter(Collision collision) {
            var withID = collision.transform.root.GetComponent<IWithID>();
            // Objects whose root has no IWithID are passed on as -1.
            var otherID = withID == null ? -1 : withID.ID;
            collisionEnterFilter.Send(id, otherID, collision, SceneContext.Instance.GetBean<IUniversalDialer>());
        }
    }
}
