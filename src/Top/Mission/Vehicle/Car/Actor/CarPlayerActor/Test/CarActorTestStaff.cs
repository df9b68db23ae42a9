/*
 * Scene-side helper for the car tests. It holds the triggers, floor, car data, presenter prefab
 * and camera assigned in the scene, and it drives the actor handed to it. After PlayCarActor
 * receives an actor, Update and FixedUpdate forward each frame and physics step to it; before
 * that, both do nothing.
 */
namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor.Test {
    using Mission.Actor;
    using Mission.Camera;
    using UnityEngine;

    public class CarActorTestStaff : MonoBehaviour {
        public TestTrigger startPoint;
        public TestTrigger endForwardPoint;
        public TestTrigger endBackWardPoint;
        public TestTrigger endLeftdPoint;
        public TestTrigger endRightPoint;

        public Transform floor;
        public CarInfo carInfo;
        public GameObject carComplexPresenterPrefab;
        
        public CameraDefault cameraManager;
        
        private IPlayerActor carActor;
        
        public void PlayCarActor(IPlayerActor value) {
            carActor = value;
        }

        private void Update() {
            if (carActor != null) {
                carActor.ProcessUpdate();
            }
        }

        private void FixedUpdate() {
            if (carActor != null) {
                carActor.ProcessFixedUpdate();
            }
        }
    }
}
