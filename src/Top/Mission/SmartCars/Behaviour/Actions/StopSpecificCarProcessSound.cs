/*
 * Stops the sound recorded by PlaySpecificCarProcessSound and marks the car as having none.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "StopSpecificCarProcessSound",
     menuName = "Car/Actions/Stop Specific Car Process Action", order = 1)]
    public class StopSpecificCarProcessSound : CarAction
    {
        public override void DoAction(CarBehaviourController controller)
        {
            // Zero or negative means no sound is recorded, so there is nothing to stop.
            if(controller.Car.Status.specificProcessSoundID <= 0)
            {
                return;
            }

            controller.SoundMng.Stop(controller.Car.Status.specificProcessSoundID);
            // -1 lets PlaySpecificCarProcessSound start a new sound on its next call.
            controller.Car.Status.specificProcessSoundID = -1;
        }
    }
}
