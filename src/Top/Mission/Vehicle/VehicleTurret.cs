/*
 * Aims a vehicle turret by turning the tower with torque on a physics body and tilting the barrel
 * by rotating its transform. SetupTurret hinges the tower to the vehicle's rigidbody or releases
 * it. SetAimPoint stores a world target that RotationProcess pursues on each call.
 * InitPositionsRotations records the start pose only outside play mode, and
 * ResetPositionsRotations restores it only in play mode. The reset pose therefore comes from edit
 * time, and the local pose properties let saved state be written back.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    public class VehicleTurret : MonoBehaviour
    {
        [Header("Части туррели, физические")]
        [Tooltip("Трансформа для вертикального вращения, дуло")]
        [SerializeField] private Transform turretBarrel;
        [Tooltip("Трансформа спавна снаряда")]
        [SerializeField] private Transform[] firePositionTransforms;
        [Tooltip("Башня, горизонтальное вращение по физике")]
        [SerializeField] private Rigidbody turretRigidBody;
        [Tooltip("Соединение башни, к ней цепляется RigidBody презентера")]
        [SerializeField] private HingeJoint turretJoint;
        [SerializeField] private ForceMode forceMode;

        [Header("Ограничители врещения")] 
        [Tooltip("Скорость вращения дула в градусах")]
        [SerializeField] private float turnRate = 30f;
        [Tooltip("Лимит поворота вверх")]
        [SerializeField,Range(0.0f,90.0f)] private float elevation = 60f;
        [Tooltip("Лимит поворота вниз")]
        [SerializeField,Range(0.0f,90.0f)] private float depression = 5f;
        [Tooltip("Сила прикладываемая к башне")]
        [SerializeField] private float rotationTorque = 10f;

        [Header("Стартовые позиции при резете модели")]
        [HideInInspector,SerializeField] private Vector3 towerStartLocalPosition;
        [HideInInspector,SerializeField] private Quaternion towerStartLocalRotation;
        [HideInInspector,SerializeField] private Quaternion barrelStartLocalRotation;
        
        [Header("Редактор")]
        [Tooltip("Показать Лимиты.\nGreen: Elevation\nBlue: Depression")]
        [SerializeField] private bool showArcs = false;

        /// <summary>
        /// World-space target; stays at the world origin until SetAimPoint is called.
        /// </summary>
        private Vector3 aimPoint = Vector3.zero;

        public Vector3 TurretLocalPosition
        {
            get {return turretRigidBody.transform.localPosition;}
            set {turretRigidBody.transform.localPosition = value;}
        }

        public Quaternion TurretLocalRotation
        {
            get {return turretRigidBody.transform.localRotation;}
            set {turretRigidBody.transform.localRotation = value;}
        }

        public Quaternion BarrelLocalRotation
        {
            get {return turretBarrel.localRotation;}
            set {turretBarrel.localRotation = value;}
        }

        public Transform[] FireTransforms => firePositionTransforms;
        
        /// <summary>
        /// Null releases the hinge and makes the tower kinematic so physics stops moving it; a body
        /// connects the hinge and lets torque turn the tower.
        /// </summary>
        public void SetupTurret(Rigidbody rb)
        {
            if (rb == null)
            {
                turretJoint.connectedBody = null;
                turretRigidBody.isKinematic = true;
            }
            else
            {
                turretJoint.connectedBody = rb;
                turretRigidBody.isKinematic = false;
            }
        }

        public void RotationProcess(float delta)
        {
            RotateTurret(delta);
        }

        public void SetAimPoint(Vector3 position)
        {
            aimPoint = position;
        }

        public void ResetPositionsRotations()
        {
            if (Application.isPlaying 
                && turretBarrel != null 
                && turretRigidBody != null)
            {
                turretRigidBody.transform.localPosition = towerStartLocalPosition;
                turretRigidBody.transform.localRotation = towerStartLocalRotation;
                turretBarrel.localRotation = barrelStartLocalRotation;
            }
        }

        public void InitPositionsRotations()
        {
            if (!Application.isPlaying 
                && turretBarrel != null 
                && turretRigidBody != null)
            {
                towerStartLocalPosition = turretRigidBody.transform.localPosition;
                towerStartLocalRotation = turretRigidBody.transform.localRotation;
                barrelStartLocalRotation = turretBarrel.localRotation;
            }
        }
        
        private void RotateTurret(float delta)
        {
            if (turretRigidBody != null && turretBarrel != null)
            {
                //Direction taking into account the presenter (does not affect immediately)
                Vector3 target = turretRigidBody.transform.InverseTransformPoint(aimPoint);
                // normX is the sideways part of the unit direction to the target, from -1 to 1.
                // Torque takes its sign and scales by its size: a target 45° to the right gives
                // about 0.707, so 7.07 with rotationTorque 10. It falls to zero when the target is
                // straight ahead.
                float normX = target.x / target.magnitude;
                float signTurnTorque = normX > 0f ? rotationTorque : -rotationTorque;
                turretRigidBody.AddRelativeTorque(0f,
                                                     signTurnTorque * Mathf.Abs(normX),
                                                     0f,
                                                     forceMode);
                //Vertical turning of the barrel
                //Real direction in turret space
                target.x = 0f;
                Vector3 vertTarget = target;
                // With the length limit at float.MaxValue, RotateTowards turns forward toward the
                // target by at most the limit angle. A target 80° up with elevation 60 yields 60°,
                // and a target below the horizon is limited by depression.
                if (target.y >= 0f)
                {
                    //above the horizon
                    vertTarget = Vector3.RotateTowards(Vector3.forward,
                                       target,
                                       Mathf.Deg2Rad * elevation,
                                       float.MaxValue);
                }
                else
                {
                    //Below the horizon
                    vertTarget = Vector3.RotateTowards(Vector3.forward,
                        target,
                        Mathf.Deg2Rad * depression,
                        float.MaxValue);
                }
                var rot = Quaternion.LookRotation(vertTarget);
                // Turns by at most 2 × turnRate × delta degrees per call: turnRate 30 and delta
                // 0.02 allow 1.2°.
                turretBarrel.localRotation = Quaternion.RotateTowards(turretBarrel.localRotation, rot, 2f * turnRate * delta);
            }
        }
    }
}
