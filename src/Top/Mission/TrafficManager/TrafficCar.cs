/*
 * Bundles the per-car data of one traffic vehicle: its status, info and presenter, the next road
 * point, speed values, stop and bump wait timers, seated NPCs, a Simple or Physics mode and the
 * last pose. Apart from SetupSensors, which copies the four sensor offsets from Info onto the
 * presenter's sensor transforms, the class only holds data.
 */
using Brarorix.Top.Global.VFX;
using UnityEngine;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.RoadSystem;

namespace Brarorix.Top.Mission.TrafficManager
{
    public class TrafficCar
    {
        public Vehicle.Car.CarStatus Status { get; set; }
        public Vehicle.Car.CarInfo Info { get; set; }
        public Vehicle.Car.ISimpleCarPresenter Presenter { get; set; }
        public RoadPoint NextNode;
        public float Velocity;
        public float VelocityMax;
        public bool Accelerate;

        public bool Parking;
        public float StopWaitingTime = float.MaxValue;
        public float BumpWaitingTime = float.MaxValue;
        public float MaxStopWaitingTime;
        public float MaxBumpWaitingTime;
        public SitNPC[] NPCSits;
        public State CurrentState;
        public Vector3 LastPosition;
        public Quaternion LastRotation;

        public enum State
        {
            Simple,
            Physics
        }

        public ParentedVFXParameters DamageVFXParameters = new ParentedVFXParameters();

        /// <summary>
        /// Presenter and Info must both be assigned before this call. Each offset is written as
        /// localPosition, so it is relative to the sensor's parent transform, not to world space.
        /// </summary>
        internal void SetupSensors()
        {
            Presenter.GetFullStopForwardSensor().localPosition = Info.fullStopForwardSensorOffset;
            Presenter.GetFullStopLeftSensor().localPosition = Info.fullStopLeftSensorOffset;
            Presenter.GetFullStopRightSensor().localPosition = Info.fullStopRightSensorOffset;
            Presenter.GetDecelerationForwardSensor().localPosition = Info.decelerationForwardSensorOffset;
        }
    }
}
