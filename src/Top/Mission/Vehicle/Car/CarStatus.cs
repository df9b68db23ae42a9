/*
 * Snapshot of one car's state, taken from and pushed back into whichever presenter currently shows
 * the car. SaveData and RestoreData choose a path by presenter type, checking complex, then
 * simple, then destroyed, and ignore any other presenter. The complex and simple paths store the
 * transform and each door's progress and state, the complex one also velocity, and the destroyed
 * path only the transform. Restore needs a presenter whose door layout matches what was saved,
 * since doors are copied back by index.
 */
using Brarorix.Top.Mission.NPC;
using UnityEngine;
using System.Linq;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public class CarStatus : VehicleStatus
    {
        public bool RemovableInactiveSector = true;

        public Vector3 CarPosition { get; set; }
        public Quaternion CarRotation { get; set; }
        public Vector3 Velocity { get; set; }
        public float[] DoorsRotation { get; set; }
        public VehicleDoor.DoorState[] DoorStates { get; set; }
        public NPCStatus[] NpcStatus { get; set; }

        public int specificProcessSoundID = -1;
        public int engineSoundID = -1;

        /// <summary>
        /// The defaults describe a car at the origin, unrotated, with two doors at progress 0 and
        /// CLOSE, so a restore made before any save still has door values to read.
        /// </summary>
        public CarStatus()
        {
            CarPosition = Vector3.zero;
            CarRotation = Quaternion.identity;
            DoorsRotation = Enumerable.Repeat(0f, 2).ToArray();
            DoorStates = Enumerable.Repeat(VehicleDoor.DoorState.CLOSE, 2).ToArray();
        }

        public override void SaveData(IVehiclePresenter vehiclePresenter)
        {
            if (vehiclePresenter is IComplexCarPresenter complexCarPresenter)
            {
                SaveComplexData(complexCarPresenter);
            }
            else if (vehiclePresenter is ISimpleCarPresenter simpleCarPresenter)
            {
                SaveSimpleData(simpleCarPresenter);
            }
            else if (vehiclePresenter is IDestroyedVehiclePresenter destroyedCarPresenter)
            {
                SaveDestroyData(destroyedCarPresenter);
            }
        }

        public override void RestoreData(IVehiclePresenter vehiclePresenter)
        {
            if (vehiclePresenter is IComplexCarPresenter complexCarPresenter)
            {
                RestoreComplexData(complexCarPresenter);
            }
            else if (vehiclePresenter is ISimpleCarPresenter simpleCarPresenter)
            {
                RestoreSimpleData(simpleCarPresenter);
            }
            else if (vehiclePresenter is IDestroyedVehiclePresenter destroyedCarPresenter)
            {
                RestoreDestroyData(destroyedCarPresenter);
            }
        }

        private void SaveComplexData(IComplexCarPresenter complexCarPresenter)
        {
            const int DoorBackCount = 2;

            // Fresh two-slot arrays are made on each save and filled by door index, so a model
            // with fewer doors leaves the remaining slots at their default values, and the layout
            // holds at most two doors.
            DoorsRotation = new float[DoorBackCount];
            DoorStates = new VehicleDoor.DoorState[DoorBackCount];

            CarPosition = complexCarPresenter.GetRootGameObject().transform.position;
            CarRotation = complexCarPresenter.GetRootGameObject().transform.rotation;
            VehicleDoor[] vehicleDoors = complexCarPresenter.GetVehicleDoors();

            // Only the complex path reads a velocity; simple and destroyed saves leave Velocity
            // unchanged.
            Velocity = complexCarPresenter.GetRigidBody().velocity;

            for (int i = 0; i < vehicleDoors.Length; i++)
            {
                DoorsRotation[i] = vehicleDoors[i].GetCurrentAnimationProgress();
                DoorStates[i] = vehicleDoors[i].GetCurrentDoorState();
            }
        }

        private void RestoreComplexData(IComplexCarPresenter complexCarPresenterInstance)
        {
            complexCarPresenterInstance.GetRootGameObject().transform.position = CarPosition;
            complexCarPresenterInstance.GetRootGameObject().transform.rotation = CarRotation;

            // Loops over the presenter's current doors and reads the saved arrays at the same
            // index, so the presenter must not have more doors than were saved.
            for (int i = 0; i < complexCarPresenterInstance.GetVehicleDoors().Length; i++)
            {
                complexCarPresenterInstance.GetVehicleDoors()[i].SetCurrentAnimationProgress(DoorsRotation[i]);
                complexCarPresenterInstance.GetVehicleDoors()[i].SetCurrentDoorState(DoorStates[i]);
            }
        }

        private void SaveSimpleData(ISimpleCarPresenter simpleCarPresenter)
        {
            const int DoorBackCount = 2;

            DoorsRotation = new float[DoorBackCount];
            DoorStates = new VehicleDoor.DoorState[DoorBackCount];

            CarPosition = simpleCarPresenter.GetRootGameObject().transform.position;
            CarRotation = simpleCarPresenter.GetRootGameObject().transform.rotation;
            VehicleDoor[] vehicleDoors = simpleCarPresenter.GetVehicleDoors();

            for (int i = 0; i < vehicleDoors.Length; i++)
            {
                DoorsRotation[i] = vehicleDoors[i].GetCurrentAnimationProgress();
                DoorStates[i] = vehicleDoors[i].GetCurrentDoorState();
            }
        }

        private void RestoreSimpleData(ISimpleCarPresenter simpleCarPresenterInstance)
        {
            simpleCarPresenterInstance.GetRootGameObject().transform.position = CarPosition;
            simpleCarPresenterInstance.GetRootGameObject().transform.rotation = CarRotation;

            for (int i = 0; i < simpleCarPresenterInstance.GetVehicleDoors().Length; i++)
            {
                simpleCarPresenterInstance.GetVehicleDoors()[i].SetCurrentAnimationProgress(DoorsRotation[i]);
                simpleCarPresenterInstance.GetVehicleDoors()[i].SetCurrentDoorState(DoorStates[i]);
            }
        }

        /// <summary>
        /// A destroyed car keeps only position and rotation; the door and velocity fields are left
        /// untouched.
        /// </summary>
        private void SaveDestroyData(IDestroyedVehiclePresenter carPresenter)
        {
            CarPosition = carPresenter.GetRootGameObject().transform.position;
            CarRotation = carPresenter.GetRootGameObject().transform.rotation;
        }

        private void RestoreDestroyData(IDestroyedVehiclePresenter carPresenterInstance)
        {
            carPresenterInstance.GetRootGameObject().transform.position = CarPosition;
            carPresenterInstance.GetRootGameObject().transform.rotation = CarRotation;
        }
    }
}
