/*
 * Holds per-car configuration as a Unity asset created from the editor menu. It covers mass and
 * box dimensions, animators for the player and for NPCs seated in the car, speed and
 * traffic-driving tuning, sensor box placements, per-gear engine sound settings, colour names and
 * sound names. Most values are public fields or read-only properties over serialized fields, so
 * they are set in the inspector and read at runtime. The only logic is the lookup that picks an
 * NPC's in-car animator.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Mission.SmartCars;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    [CreateAssetMenu(fileName = "CarInfo", menuName = "Configs/Vehicles/Cars/Create car info")]
    public class CarInfo : VehicleInfo
    {
        public float Mass => mass;

        [SerializeField, Tooltip("масса машина (Юнити килограмм)"), Space]
        private float mass;

        public SmartCarManager.CarBehaviourType PreferedBehaviourType => preferedBehaviourType;

        [Header("Config for SmartCarManager"), SerializeField]
        private SmartCarManager.CarBehaviourType preferedBehaviourType;

        public Vector3 CarDimensions => carDimensions;

        [SerializeField, Tooltip("Габариты машины: X(ширина), Y(Высота), Z(Длина). Точка отсчета - пивот презентера машины")]
        private Vector3 carDimensions = Vector3.one;

        public RuntimeAnimatorController InCarPlayerAnimator => inCarPlayerAnimator;

        [Header("Player Car Animator"), SerializeField]
        private RuntimeAnimatorController inCarPlayerAnimator;

        [Header("NPC Car Animator, Недолжен быть пустой (должен быть Аниматором BaseInCarNPC или его модификацией!!!)"), SerializeField]
        private RuntimeAnimatorController defaultInCarNPCAnimator;

        [Header("Custom NPC Car Animators, Кастомные аниматоры для различных НПЦ у которых неподходящий скелет или аватар для Аниматора по умолчанию"), SerializeField]
        private List<CustomInCarNPCAnimator> customInCarNPCAnimators;

        /// <summary>
        /// Returns the first custom animator whose NPCName equals npcName exactly (ordinal,
        /// case-sensitive string.Equals), otherwise the default NPC animator; the default is also
        /// returned when the custom list is null or empty. For example, with entries for "Guard"
        /// and "Driver", asking for "Driver" yields the second entry's controller, while "driver"
        /// or "Pilot" yields the default.
        /// </summary>
        public RuntimeAnimatorController GetInCarNPCAnimator(string npcName)
        {
            if (customInCarNPCAnimators == null || customInCarNPCAnimators.Count == 0)
            {
                return defaultInCarNPCAnimator;
            }

            // The count is read once into i while j walks up from 0, so entries are checked in
            // list order and a repeated name later in the list is never reached.
            for (int i = customInCarNPCAnimators.Count, j = 0; j < i; j++)
            {
                CustomInCarNPCAnimator npcAnimatorAndName = customInCarNPCAnimators[j];
                if (npcAnimatorAndName.NPCName.Equals(npcName))
                {
                    return npcAnimatorAndName.CustomAnimatorController;
                }
            }

            return defaultInCarNPCAnimator;
        }

        [Header("Config for CarPlayerActor")]
        public float MinSpeedLimit;

        public float MaxSpeedLimit;

        public bool DamagePlayerByProbability;

        public float rotationSpeed = 3.5f;


        public float velocityTrafficMin = 4.0f;

        public float velocityTrafficMax = 10f;

        public float accelerationRate = 5f;

        public float decelerationRate = 10f;

        [Range(0, 1f)]
        public float randomLaneChange = 0.2f;

        public float wheelRotMultiplier = 1f;

        public float rearOffset = 2.5f;

        [Range(0, 1f)]
        public float compression = 0.7f;

        public float checkPointDetectionRadius = 2.5f;

        [Header("Config for TrafficManager")]
        public Vector3 fullStopForwardSensorOffset;
        public Vector3 fullStopForwardSensorHalfExtends;

        public Vector3 fullStopLeftSensorOffset;
        public Vector3 fullStopLeftSensorHalfExtends;

        public Vector3 fullStopRightSensorOffset;
        public Vector3 fullStopRightSensorHalfExtends;

        public Vector3 decelerationForwardSensorOffset;
        public Vector3 decelerationForwardSensorHalfExtends;

        [SerializeField]
        public GearEngineSoundSettings[] GearSoundSettings;

        [Header("Car Colors")]
        [SelectiveString(new string[] { "VehicleColorsName" })]
        public string[] CarColors = new string[0];

        [SelectiveString(new string[] { "SoundTypes" })]
        public string BrakeSound;

        [SelectiveString(new string[] { "SoundTypes" })]
        public string TrafficEngineSound;
    }

    /// <summary>
    /// Pairs an NPC name with the animator controller that GetInCarNPCAnimator returns for that NPC
    /// instead of the default.
    /// </summary>
    [Serializable]
    public class CustomInCarNPCAnimator
    {
        [SelectiveString(new string[] { "NPC" })]
        public string NPCName;

        public RuntimeAnimatorController CustomAnimatorController;
    }

    [Serializable]
    public class GearEngineSoundSettings
    {
        public float PitchMin = 0;

        public float PitchMax = 0;

        public float PitchChangeSpeed = 0;

        public AnimationCurve PitchCurve;

        [SelectiveString(new string[] { "SoundTypes" })]
        public string Sound;
    }
}
