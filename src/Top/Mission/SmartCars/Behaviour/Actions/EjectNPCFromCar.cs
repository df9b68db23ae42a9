/*
 * Ejects the living NPCs from a car over several calls. The first call with a negative
 * EjectProgress plays the exit animation and opens each occupied door, then resets the timer to 0.
 * Later calls add frame time until ExitNPCDuration is reached. After that, each living NPC with a
 * presenter is placed at its door's open position and handed to the NPC manager as a free NPC. Its
 * presenter goes back to the pool, and its seat and status are cleared. Dead NPCs stay seated.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "EjectNPCFromCar",
        menuName = "Car/Actions/EjectNPCFromCar Action", order = 1)]
    public class EjectNPCFromCar : CarAction
    {
        private const string MirrorNPCAnimationStateName = "mirror";
        private const string ExitAnimationStateName = "exit";

        /// <summary>
        /// Seconds between starting the exit animation and moving the NPCs out of the car.
        /// </summary>
        public const float ExitNPCDuration = 2;

        /// <summary>
        /// Hashes are cached on the asset, so every car using it shares them; -1 means they have
        /// not been computed yet.
        /// </summary>
        private int mirrorNPCAnimatorHash = -1;
        private int exitHash = -1;

        public override void DoAction(CarBehaviourController controller)
        {
            if (controller.Car.NPCSits == null)
            {
                return;
            }
            if (exitHash == -1 || mirrorNPCAnimatorHash == -1)
            {
                mirrorNPCAnimatorHash = Animator.StringToHash(MirrorNPCAnimationStateName);
                exitHash = Animator.StringToHash(ExitAnimationStateName);
            }
            // Only a negative EjectProgress starts the animation; this action never sets it
            // negative itself.
            if (controller.Car.EjectProgress < 0)
            {
                PlayAnimation(controller);
            }
            // Example: the first call sets progress to 0 in PlayAnimation, then adds deltaTime and
            // returns; NPCs leave on the first call after about 2 seconds of accumulated frame
            // time.
            if (controller.Car.EjectProgress < ExitNPCDuration)
            {
                controller.Car.EjectProgress += Time.deltaTime;
                return;
            }
            // Once progress reaches the duration it stays there, so later calls only repeat this
            // loop, and cleared seats are skipped.
            for (int i = 0; i < controller.Car.NPCSits.Length; i++)
            {
                if (controller.Car.NPCSits[i] == null)
                {
                    continue;
                }
                var presenter = controller.Car.NPCSits[i].TransportNpcPresenter;
                // Seat index i is used for the seat, its NPC status and its vehicle door alike, so
                // these arrays must line up.
                if (presenter != null && !controller.Car.Status.NpcStatus[i].IsDead)
                {
                    var model = presenter.GetModel();
                    presenter.transform
                        .SetPositionAndRotation(controller.Car.Presenter.GetVehicleDoors()[i].GetOpenPosition().position
                            , controller.Car.Presenter.GetVehicleDoors()[i].GetOpenPosition().rotation);
                    presenter.DeInit();
                    controller.NPCMng.TakeControllAboveNPC(model, controller.Car.Status.NpcStatus[i]);
                    controller.PoolMng.ReturnToPool(presenter.gameObject);
                    // Clearing the seat and the status keeps the NPC from being ejected or handed
                    // over again.
                    controller.Car.NPCSits[i] = null;
                    controller.Car.Status.NpcStatus[i] = null;
                }
            }
        }

        private void PlayAnimation(CarBehaviourController controller)
        {
            for (int i = 0; i < controller.Car.NPCSits.Length; i++)
            {
                if (controller.Car.NPCSits[i] == null)
                {
                    continue;
                }
                var presenter = controller.Car.NPCSits[i].TransportNpcPresenter;
                if ( presenter != null && !controller.Car.Status.NpcStatus[i].IsDead)
                {
                    // Seat 0 plays the unmirrored exit and every other seat the mirrored one.
                    if (i == 0)
                    {
                        presenter.GetAnimator().SetBool(mirrorNPCAnimatorHash, false);
                    }
                    else
                    {
                        presenter.GetAnimator().SetBool(mirrorNPCAnimatorHash, true);
                    }
                    presenter.GetAnimator().SetTrigger(exitHash);

                    controller.Car.Presenter.OpenDoor(i);
                }
            }
            // Starting the timer here means the animation plays once for each negative
            // EjectProgress.
            controller.Car.EjectProgress = 0;
        }
    }
}
