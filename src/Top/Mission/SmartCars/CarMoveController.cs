using System.Collections.Generic;
using Brarorix.Top.Mission.Vehicle.Car;
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars
{
    /// <summary>
    /// Drives one smart car's rigidbody along a list of waypoints: it turns towards the next
    /// waypoint, speeds up to the car's traffic speed and brakes once the path is done.
    /// </summary>
    public class CarMoveController
    {
        /// <summary>
        /// Below this speed a car that still has a path counts as stuck.
        /// </summary>
        private const float StackedSpeed = 0.5f;

        private readonly IComplexCarPresenter presenter;
        private readonly CarInfo info;
        private readonly List<Vector3> wayPoints = new List<Vector3>();
        private int currentWayPoint;

        /// <summary>
        /// True once the car has passed the last waypoint of its path.
        /// </summary>
        public bool LastWaypointReached { get; private set; }

        /// <summary>
        /// Seconds the car has been stuck while following its current path.
        /// </summary>
        public float TotalStackedTime { get; private set; }

        public CarMoveController(IComplexCarPresenter presenter, CarInfo info)
        {
            this.presenter = presenter;
            this.info = info;
        }

        /// <summary>
        /// The points are copied, so the caller may reuse its list.
        /// </summary>
        public void SetWayPoints(List<Vector3> points)
        {
            wayPoints.Clear();
            wayPoints.AddRange(points);
            currentWayPoint = 0;
            LastWaypointReached = false;
            TotalStackedTime = 0;
        }

        public void StopMoveClearPath()
        {
            wayPoints.Clear();
            currentWayPoint = 0;
            LastWaypointReached = false;
            TotalStackedTime = 0;
        }

        public void FixedUpdateProcess()
        {
            Rigidbody body = presenter.GetRigidBody();
            float deltaTime = Time.fixedDeltaTime;
            Vector3 velocity = body.velocity;
            Vector3 planarVelocity = new Vector3(velocity.x, 0, velocity.z);

            if (currentWayPoint >= wayPoints.Count)
            {
                // No path left: brake to a stop.
                planarVelocity = Vector3.MoveTowards(planarVelocity, Vector3.zero, info.decelerationRate * deltaTime);
                body.velocity = new Vector3(planarVelocity.x, velocity.y, planarVelocity.z);
                return;
            }

            Vector3 toTarget = wayPoints[currentWayPoint] - presenter.GetSensorTranform().position;
            toTarget.y = 0;
            if (toTarget.magnitude <= info.checkPointDetectionRadius)
            {
                currentWayPoint++;
                LastWaypointReached = currentWayPoint >= wayPoints.Count;
                return;
            }

            // The speed measured before this step's push tells whether the car is held back.
            if (planarVelocity.magnitude < StackedSpeed)
            {
                TotalStackedTime += deltaTime;
            }

            Quaternion targetRotation = Quaternion.LookRotation(toTarget.normalized, Vector3.up);
            body.MoveRotation(Quaternion.Slerp(body.rotation, targetRotation, info.rotationSpeed * deltaTime));

            Vector3 forward = body.rotation * Vector3.forward;
            forward.y = 0;
            forward.Normalize();
            float speed = Vector3.Dot(planarVelocity, forward);
            speed = Mathf.MoveTowards(speed, info.velocityTrafficMax, info.accelerationRate * deltaTime);
            planarVelocity = forward * speed;
            body.velocity = new Vector3(planarVelocity.x, velocity.y, planarVelocity.z);
        }
    }
}
