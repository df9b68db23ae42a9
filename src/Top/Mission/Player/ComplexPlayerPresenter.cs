/*
 * Concrete presenter that supplies its own rigidbody and NavMesh agent and tracks collision
 * sensors. It keeps a table with one entry per CollisionSensorType value, built on the first
 * Setup. PlayerCollisionSensor children mark entries blocked through CollisionSensorBlocked, other
 * code reads them with IsSensorBlocked, and ResetSensors clears them. Setup and DeInit both leave
 * the NavMesh agent disabled, and DeInit also clears the sensor table and switches the sensor
 * objects off.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.NPC;
using UnityEngine;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Visual representation of the main character
    /// </summary>
    [Singleton]
    public class ComplexPlayerPresenter : BasePlayerPresenter
    {
        /// <summary>
        /// Blocked state of one sensor type, with the last collider that reported blocking it.
        /// </summary>
        private class SensorInfo
        {
            public CollisionSensorType SensorType;
            public bool IsBlocked;
            public Collider BlockedCollider;
        }
        
        [SerializeField] private Rigidbody playerRigidbody;
        [SerializeField] private NavMeshAgent navMeshAgent;
        [SerializeField] private PlayerCollisionSensor[] collisionSensors;

        private SensorInfo[] sensorsInfos;

        public override NavMeshAgent GetNavMeshAgent()
        {
            return navMeshAgent;
        }
        
        public override Rigidbody GetRigidbody()
        {
            return playerRigidbody;
        }

        public override void Setup(int id, InjectroContext context, GameObject playerModelInstance, Avatar animatorAvatar)
        {
            // The table is built before the base setup and the sensors start switched off; the
            // agent stays disabled until other code enables it.
            InitSensors();
            navMeshAgent.enabled = false;
            base.Setup(id, context, playerModelInstance, animatorAvatar);
        }

        public override void DeInit()
        {
            ResetSensors();
            ToggleCollisionSensors(false);
            navMeshAgent.enabled = false;
            base.DeInit();
        }

        public override PlayerModelType UsedModelType()
        {
            return PlayerModelType.Simple;
        }

        public void ToggleCollisionSensors(bool status)
        {
            if (collisionSensors == null)
                return;
            for (var i = 0; i < collisionSensors.Length; i++)
            {
                collisionSensors[i].gameObject.SetActive(status);
            }
        }

        public void CollisionSensorBlocked(CollisionSensorType sensorType, Collider blockedCollider)
        {
            var sensorInfo = GetSensorInfoByType(sensorType);
            // The flag stays set until ResetSensors, and each new report replaces the stored
            // collider, so the last reporter wins.
            sensorInfo.IsBlocked = true;
            sensorInfo.BlockedCollider = blockedCollider;
        }

        public bool IsSensorBlocked(CollisionSensorType sensorType)
        {
            return IsSensorBlocked(sensorType, out _);
        }

        public bool IsSensorBlocked(CollisionSensorType sensorType, out Collider blocker)
        {
            var sensorInfo = GetSensorInfoByType(sensorType);
            blocker = sensorInfo.BlockedCollider;
            return sensorInfo.IsBlocked;
        }

        public void ResetSensors()
        {
            for (var i = 0; i < sensorsInfos.Length; i++)
            {
                var si = sensorsInfos[i];
                si.IsBlocked = false;
                si.BlockedCollider = null;
            }
        }

        /// <summary>
        /// Linear search; because the table holds every defined enum value, only a value outside
        /// the enum reaches the exception.
        /// </summary>
        private SensorInfo GetSensorInfoByType(CollisionSensorType sensorType)
        {
            for (var i = 0; i < sensorsInfos.Length; i++)
            {
                var sensorInfo = sensorsInfos[i];
                if (sensorInfo.SensorType == sensorType)
                {
                    return sensorInfo;
                }
            }

            throw new Exception($"Not found sensor for type '{sensorType}'");
        }

        private void InitSensors()
        {
            // Runs once; later Setup calls keep the existing table.
            if (sensorsInfos != null) return;
            var sensorTypes = Enum.GetValues(typeof(CollisionSensorType));
            sensorsInfos = new SensorInfo[sensorTypes.Length];

            for (var i = 0; i < sensorTypes.Length; i++)
            {
                var sensorType = (CollisionSensorType) sensorTypes.GetValue(i);
                sensorsInfos[i] = new SensorInfo {SensorType = sensorType, IsBlocked = false};
            }

            // The sensor objects stay inactive until ToggleCollisionSensors(true) is called.
            ToggleCollisionSensors(false);
        }
    }
}
