/*
 * Starts the configured sound on the car's root transform and stores the returned ID in the car
 * status.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "PlaySpecificCarProcessSound",
      menuName = "Car/Actions/Play Specific Car Process Action", order = 1)]
    public class PlaySpecificCarProcessSound : CarAction
    {
        [SerializeField, SelectiveString("SoundTypes")] private string sound;
        
        public override void DoAction(CarBehaviourController controller)
        {
            // A positive ID means a sound from this action is already playing, so none is started;
            // StopSpecificCarProcessSound resets it to -1.
            if(controller.Car.Status.specificProcessSoundID > 0)
            {
                return;
            }

            controller.Car.Status.specificProcessSoundID = controller.SoundMng.Play(sound, controller.Car.Presenter.GetRootGameObject().transform, 1f);
        }
    }
}
