namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor
{
    /// <summary>
    /// The driver's in-vehicle IK state, handed from the car actor to the get-out actor.
    /// </summary>
    public class HumanoidInVehicleIKController
    {
    }
}
