/*
 * Places the configured map icon at the car's current position and rotation through the map
 * manager, keyed by the car's vehicle ID, each time the controller runs this action.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using Brarorix.Top.Common.Map;
    using UnityEngine;

    [CreateAssetMenu(fileName = "DrawMapIcon",
        menuName = "Car/Actions/DrawMapIcon Action", order = 1)]
    public class DrawMapIcon : CarAction
    {
        /// <summary>
        /// Icon type set on the asset and passed unchanged to SetMapIcon.
        /// </summary>
        [SerializeField] private MapIconType mapIcon;

        public override void DoAction(CarBehaviourController controller)
        {
            var id = controller.Car.Status.VehicleID;
            
            var position = controller.Car.Presenter.GetPosition();
            var rotation = controller.Car.Presenter.GetRotation();
            controller.MapMng.SetMapIcon(id, mapIcon, position, rotation);
        }
    }
}
