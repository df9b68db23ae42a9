/*
 * Flies a helicopter rigidbody from input, one call to Move per step. The engine first spins up to
 * a standard force while gravity stays on. Once it is ready, gravity is switched off and engine
 * force follows lift. If the engine is not ready and the sensor is not on a surface, Move stops
 * after the engine step. Otherwise it applies lift, yaw toward the camera, horizontal force and a
 * smoothed tilt. forwardSpeedMultiplier starts at zero, so horizontal input does nothing until
 * UpdateMoveParameters runs. DeInit turns gravity back on.
 */
using System;
using UnityEngine;

using Brarorix.Top.Mission.Camera;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public class HelicopterMoveController
    {
        private const float ForwardTiltConst = 20f;
        private const float TurnTiltConst = 30f;
        private const float StartEngineSpeed = 3f;
        private const float ForwardMoveCoef = 15f;
        private const float TurnCoef = 40f;
        private const float MaxHeightOfFly = 65f;
        private const float Delta = 0.1f;
        private const float StandartEngineForce = 10;
        private const float FloatingForce = 5f;
        private const float MaxLiftForce = 20f;
        private const float LiftForceChangeSpeed = 20f;

        private readonly ICameraManager cameraManager;
        private readonly Rigidbody rigidbodyForMove;
        private readonly HelicopterSensor sensor;

        private Inputs inputForMove;
        private Vector2 tilt = Vector2.zero;
        private Vector2 horizontalMove = Vector2.zero;
        private float bladesRotateSpeed;
        /// <summary>
        /// 15 * (1 + SpeedStat); for example, SpeedStat 0.2 gives 18.
        /// </summary>
        private float forwardSpeedMultiplier;

        /// <summary>
        /// Only read back through GetEngineForce here.
        /// </summary>
        private float engineForce;
        private float liftForce;
        private bool isEngineReady;

        public HelicopterMoveController(Rigidbody body, ICameraManager camManager, HelicopterSensor helSensor, float startEngineForce = 0)
        {
            rigidbodyForMove = body;
            cameraManager = camManager;
            sensor = helSensor;

            engineForce = startEngineForce;
        }

        public void DeInit()
        {
            rigidbodyForMove.useGravity = true;
        }

        public float GetEngineForce()
        {
            return engineForce;
        }

        public void UpdateMoveParameters(UpdateMoveValues values)
        {
            forwardSpeedMultiplier = ForwardMoveCoef * (1f + values.SpeedStat);
        }

        public void Move(Inputs inputs)
        {
            inputForMove = inputs;

            EngineForce();

            if(!CanFly())
            {
                return;
            }

            LiftProcess();
            TurnProcess();
            MoveProcess();
            TiltProcess();
        }

        /// <summary>
        /// Spin-up adds 3 per second of fixed time, so from 0 it takes about 3.3 s to reach 10. The
        /// ready flag is set on the call after that. Once ready, force is 10 + (lift / 20) * 5:
        /// lift 20 gives 15, -20 gives 5 and 0 gives 10.
        /// </summary>
        private void EngineForce()
        {
            if(!isEngineReady)
            {
                if(engineForce < StandartEngineForce)
                {
                    engineForce += StartEngineSpeed * Time.fixedDeltaTime;
                }
                else
                {
                    isEngineReady = true;
                }
            }
            else
            {
                engineForce = StandartEngineForce + (liftForce / MaxLiftForce) * FloatingForce;
            }


            // The write happens only on a mismatch, leaving gravity on during spin-up and off once
            // ready.
            if(rigidbodyForMove.useGravity == isEngineReady)
            {
                rigidbodyForMove.useGravity = !isEngineReady;
            }

            horizontalMove.x = inputForMove.XInput;
            horizontalMove.y = inputForMove.ZInput;
        }

        private void LiftProcess()
        {
            if(Mathf.Abs(inputForMove.YInput) > 0)
            {
                // Reversing input drops lift to zero first, so a change of direction starts from
                // neutral instead of unwinding the old value.
                if(Mathf.Sign(inputForMove.YInput) != Mathf.Sign(liftForce))
                {
                    liftForce = 0;
                }

                // Grows at 20 per second and is clamped to ±20, so one second of full input
                // reaches the limit.
                liftForce += inputForMove.YInput * Time.deltaTime * LiftForceChangeSpeed;
                liftForce = Mathf.Clamp(liftForce, -MaxLiftForce, MaxLiftForce);
            }
            else
            {
                // With no input, lift eases toward zero. At a 0.02 s step, t is 0.4, so 40% of the
                // remaining lift is removed each call.
                liftForce = Mathf.Lerp(liftForce, 0, Time.deltaTime * LiftForceChangeSpeed);
            }

            // At or above 65 units, upward lift is cancelled and any upward speed is braked by
            // half its value as acceleration.
            if(liftForce > 0 && rigidbodyForMove.transform.position.y >= MaxHeightOfFly)
            {
                liftForce = 0;

                var velocity = rigidbodyForMove.velocity;

                if(velocity.y > 0)
                {
                    rigidbodyForMove.AddForce(Vector3.down * velocity.y / 2f, ForceMode.Acceleration);
                }
            }

            // Applied as an impulse every call, so the push depends on call rate and mass.
            rigidbodyForMove.AddForce((Vector3.up * liftForce), ForceMode.Impulse);
        }

        private void TurnProcess()
        {
            // Expresses the camera position in the helicopter's own space. Its x is the sideways
            // offset of the camera.
            var inverseCameraPosition = rigidbodyForMove.transform.InverseTransformPoint(cameraManager.GetGameCameraPosition());

            if(Math.Abs(inverseCameraPosition.x) < Delta)
            {
                return;
            }

            // Torque grows with the offset: x = 0.5 gives -20, scaled by mass so turn rate does
            // not depend on weight. Offsets under 0.1 leave yaw alone.
            var angle = -(TurnCoef * inverseCameraPosition.x);
            rigidbodyForMove.AddRelativeTorque(new Vector3(0, angle * rigidbodyForMove.mass, 0), ForceMode.Force);
        }

        private void MoveProcess()
        {
            // Directions are flattened onto the ground plane so tilt does not add vertical push.
            // Scaling by mass makes acceleration independent of weight.
            rigidbodyForMove.AddForce(VectorXZ(rigidbodyForMove.transform.TransformDirection(Vector3.forward)) * horizontalMove.y * forwardSpeedMultiplier * rigidbodyForMove.mass, ForceMode.Force);
            rigidbodyForMove.AddForce(VectorXZ(rigidbodyForMove.transform.TransformDirection(Vector3.right)) * horizontalMove.x * forwardSpeedMultiplier * rigidbodyForMove.mass, ForceMode.Force);
        }

        private void TiltProcess()
        {
            // Eases toward input * 30 for roll and input * 20 for pitch, keeping the current yaw.
            // Roll is negated so the aircraft banks with sideways input.
            tilt.x = Mathf.Lerp(tilt.x, horizontalMove.x * TurnTiltConst, Time.fixedDeltaTime);
            tilt.y = Mathf.Lerp(tilt.y, horizontalMove.y * ForwardTiltConst, Time.fixedDeltaTime);

            // Writing rotation directly overrides any pitch and roll from physics each call.
            rigidbodyForMove.transform.localRotation = Quaternion.Euler(tilt.y, rigidbodyForMove.transform.localEulerAngles.y, -tilt.x);
        }

        private bool CanFly()
        {
            // Lets the helicopter act while grounded even before the engine is ready.
            return isEngineReady || sensor.IsOnSurface;
        }

        /// <summary>
        /// A direction pointing straight up flattens to zero. Normalizing zero in Unity gives zero,
        /// so no force results.
        /// </summary>
        private Vector3 VectorXZ(Vector3 v)
        {
            var convert = v;
            convert.y = 0;

            return convert.normalized;
        }
    }
}
