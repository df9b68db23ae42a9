/*
 * Serializable data that PseudoDynamicObject holds in an array: a visual-effect type string, its
 * placement Transform and a sound type string.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager
{
    [Serializable]
    public class PDOEffect
    {
        [SerializeField, SelectiveString("VisualEffect")]
        public string OnTurnDynamicVFXType = "None";
        [SerializeField] public Transform OnTurnDynamicVFXPlace;
        [SerializeField, SelectiveString("SoundTypes")]
        public string OnTurnDynamicSound = "None";
    }
}
