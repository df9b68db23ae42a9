/*
 * Abstract base config for every vehicle asset: name, default health, intact and destroyed model
 * prefabs, damage effect settings and ragdoll rules. Serialized private fields are exposed
 * read-only, and GetName satisfies IInfo with the configured vehicle name.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    public abstract class VehicleInfo : ScriptableObject, IInfo
    {
        [SerializeField,SelectiveString("Vehicle")]
        private string vehicleName = "DefaultVehicle";
        [SerializeField]
        private int defaultHealth;
        [SerializeField]
        private GameObject model;
        [SerializeField]
        private GameObject destroyedModel;
        [SerializeField]
        private VehicleDamageEffectParametrs damageEffectParametrs;

        [Header("Ragdoll Params")] 
        [SerializeField,Tooltip("При таком импульсе взятом из Collision пассажиры свалятся в рэгдолл, (0 - No ragdoll)")]
        private float dropRagdollImpulseThreshold;
        /// <summary>
        /// Applies only when the first contact's collider is reported by the presenter as a
        /// drop-ragdoll collider.
        /// </summary>
        [SerializeField,Tooltip("При таком импульсе взятом из Collision пассажиры свалятся в рэгдолл, при условии что на коллайдере будет псевдо Тег(DropRagdoll)), (0 - No ragdoll)")]
        private float dropRagdollWithTagImpulseThreshold;
        [SerializeField,Tooltip("Дропать НПЦ в регдол если кто-то в транспорте умер")]
        private bool dropRagdollNPCIfDie;

        public int DefaultHealth => defaultHealth;
        public GameObject Model => model;
        public GameObject DestroyedModel => destroyedModel;

        public string GetName()
        {
            return vehicleName;
        }

        public float DropRagdollImpulseThreshold => dropRagdollImpulseThreshold;
        public float DropRagdollWithTagImpulseThreshold => dropRagdollWithTagImpulseThreshold;
        public bool DropRagdollNPCIfDie => dropRagdollNPCIfDie;

        public VehicleDamageEffectParametrs DamageEffectParametrs => damageEffectParametrs;
    }
}
