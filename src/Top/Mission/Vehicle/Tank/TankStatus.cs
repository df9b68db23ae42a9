/*
 * Snapshot of a tank's pose that can be copied out of a presenter and back into one. SaveData and
 * RestoreData pick a path by the presenter's runtime type. A complex presenter stores the root
 * transform plus the turret's local position and rotation and the barrel's local rotation. A
 * destroyed presenter stores only the root position and rotation, and any other presenter type is
 * ignored without error. The constructor starts every pose at zero position and identity rotation.
 */
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
    public class TankStatus:VehicleStatus
    {
        public Vector3 TankPosition { get; set; }
        
        public Quaternion TankRotation { get; set; }
        
        public Vector3 towerLocalPosition { get; set; }
        
        public Quaternion towerLocalRotation { get; set; }
        
        public Quaternion barrelLocalRotation { get; set; }
        
        /// <summary>
        /// Both sound IDs start at -1; nothing in this class reads or writes them.
        /// </summary>
        public int SpecificProcessSoundID = -1;

        public int EngineSoundID = -1;
        
        public TankStatus()
        {
            TankPosition = new Vector3();;
            TankRotation = Quaternion.identity;
            towerLocalPosition = new Vector3();
            towerLocalRotation = Quaternion.identity;
            barrelLocalRotation = Quaternion.identity;
        }
        
        public override void SaveData(IVehiclePresenter vehiclePresenter)
        {
            switch (vehiclePresenter)
            {
                // Cases are tested in order, so a presenter implementing both interfaces takes the
                // complex path.
                case IComplexTankPresenter complexInstance:
                    SaveComplexData(complexInstance);
                    break;
                case IDestroyedVehiclePresenter destroyedInstance:
                    SaveDestroyData(destroyedInstance);
                    break;
            }
        }

        public override void RestoreData(IVehiclePresenter vehiclePresenter)
        {
            switch (vehiclePresenter)
            {
                case IComplexTankPresenter complexInstance:
                    RestoreComplexData(complexInstance);
                    break;
                case IDestroyedVehiclePresenter destroyedInstance:
                    RestoreDestroyData(destroyedInstance);
                    break;
            }
        }

        /// <summary>
        /// GetMainGun goes through the tank model, so the presenter must still have its model when
        /// this runs.
        /// </summary>
        private void SaveComplexData(IComplexTankPresenter complexTankPresenterInstance)
        {
            TankPosition = complexTankPresenterInstance.GetRootGameObject().transform.position;
            TankRotation = complexTankPresenterInstance.GetRootGameObject().transform.rotation;
            towerLocalPosition = complexTankPresenterInstance.GetMainGun().TurretLocalPosition;
            towerLocalRotation = complexTankPresenterInstance.GetMainGun().TurretLocalRotation;
            barrelLocalRotation = complexTankPresenterInstance.GetMainGun().BarrelLocalRotation;
        }
        
        private void RestoreComplexData(IComplexTankPresenter complexTankPresenterInstance)
        {
            // Writes the transforms directly; the rigidbody and turret joint are not told about
            // the jump.
            complexTankPresenterInstance.GetRootGameObject().transform.position = TankPosition;
            complexTankPresenterInstance.GetRootGameObject().transform.rotation = TankRotation;
            complexTankPresenterInstance.GetMainGun().TurretLocalPosition = towerLocalPosition;
            complexTankPresenterInstance.GetMainGun().TurretLocalRotation = towerLocalRotation;
            complexTankPresenterInstance.GetMainGun().BarrelLocalRotation = barrelLocalRotation;
        }
        
        private void SaveDestroyData(IDestroyedVehiclePresenter tankPresenterInstance)
        {
            TankPosition = tankPresenterInstance.GetRootGameObject().transform.position;
            TankRotation = tankPresenterInstance.GetRootGameObject().transform.rotation;
        }
        
        /// <summary>
        /// Turret values saved from a complex presenter are kept in the fields but not applied
        /// here.
        /// </summary>
        private void RestoreDestroyData(IDestroyedVehiclePresenter tankPresenterInstance)
        {
            tankPresenterInstance.GetRootGameObject().transform.position = TankPosition;
            tankPresenterInstance.GetRootGameObject().transform.rotation = TankRotation;
        }
    }
}
