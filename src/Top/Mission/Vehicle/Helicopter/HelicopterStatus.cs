/*
 * Holds the helicopter state that survives between boardings: pose, blade rotations, engine force
 * and the blade sound ID. SaveData and RestoreData choose by presenter type. A flying-helicopter
 * presenter gets its pose and both blade local rotations, a destroyed-vehicle presenter only its
 * pose, and other presenters are left alone.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public class HelicopterStatus : VehicleStatus
    {
        /// <summary>
        /// A status that was never saved restores to the origin with identity rotations.
        /// </summary>
        public HelicopterStatus()
        {
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            BigBladeAngle = Quaternion.identity;
            SmallBladeAngle = Quaternion.identity;
        }
        
        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        
        public Quaternion BigBladeAngle { get; set; }
        public Quaternion SmallBladeAngle { get; set; }
        
        /// <summary>
        /// Saved when the player exits and passed to the next move controller, so rotor speed
        /// carries over.
        /// </summary>
        public float EngineForce { get; set; }
        
        public int SoundID { get; set; }

        public override void SaveData(IVehiclePresenter vehiclePresenter)
        {
            if (vehiclePresenter is IComplexHelicopterPresenter complexHelicopterPresenter)
            {
                SaveComplexData(complexHelicopterPresenter);
                return;
            }
            
            if (vehiclePresenter is IDestroyedVehiclePresenter destroyVehiclePresenter)
            {
                SaveDestroyData(destroyVehiclePresenter);
                return;
            }
        }

        public override void RestoreData(IVehiclePresenter vehiclePresenter)
        {
            // Restoring matches the concrete ComplexHelicopterPresenter class, while saving
            // matches the interface.
            if (vehiclePresenter is ComplexHelicopterPresenter complexVehiclePresenter)
            {
                RestoreComplexData(complexVehiclePresenter);
                return;
            }
            
            if (vehiclePresenter is IDestroyedVehiclePresenter destroyVehiclePresenter)
            {
                RestoreDestroyData(destroyVehiclePresenter);
                return;
            }
        }

        private void SaveComplexData(IComplexHelicopterPresenter presenterInstance)
        {
            Position = presenterInstance.GetRootGameObject().transform.position;
            Rotation = presenterInstance.GetRootGameObject().transform.rotation;
            // Local rotations are saved, so the blades resume at the same angle relative to the
            // body.
            SmallBladeAngle = presenterInstance.GetSmallBlade().localRotation;
            BigBladeAngle = presenterInstance.GetBigBlade().localRotation;
        }

        private void RestoreComplexData(IComplexHelicopterPresenter presenterInstance)
        {
            presenterInstance.GetRootGameObject().transform.position = Position;
            presenterInstance.GetRootGameObject().transform.rotation = Rotation;
            presenterInstance.GetSmallBlade().localRotation = SmallBladeAngle;
            presenterInstance.GetBigBlade().localRotation = BigBladeAngle;
        }

        private void SaveDestroyData(IDestroyedVehiclePresenter presenterInstance)
        {
            Position = presenterInstance.GetRootGameObject().transform.position;
            Rotation = presenterInstance.GetRootGameObject().transform.rotation;
        }

        private void RestoreDestroyData(IDestroyedVehiclePresenter presenterInstance)
        {
            presenterInstance.GetRootGameObject().transform.position = Position;
            presenterInstance.GetRootGameObject().transform.rotation = Rotation;
        }
    }
}
