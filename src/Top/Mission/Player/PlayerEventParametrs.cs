/*
 * Defines the payload of player events as one struct with a nested section for each kind of
 * change, plus an enum of player model kinds. A sender fills in only the sections it needs. Any
 * section left unset keeps its struct defaults, such as zero, false or null.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Values are spaced by ten, and None is zero, which is also the default value of an unset
    /// field of this type.
    /// </summary>
    public enum PlayerModelType
    {
        None = 0,
        Simple = 10,
        Ragdoll = 20
    }
    
    public struct PlayerEventParametrs
    {
        public PresenterEventParametrs PresenterParametrs;
        public HPEventParametrs HPParametrs;
        public StaminaEventParametrs StaminaParametrs;
        public ArmorEventParametrs ArmorParametrs;
        public MuzzleEventParametrs MuzzleParametrs;
        public LevelEventParametrs LevelParametrs;
        public ExpEventParametrs ExpParametrs;
        
        public struct PresenterEventParametrs
        {
            public IPlayerPresenter NewPresenter;
        }
        public struct HPEventParametrs
        {
            public float CurrentHP;
            public float MaxHP;
        }
        public struct StaminaEventParametrs
        {
            public float CurrentStamina;
            public float CurrentMaxStamina;
            public bool IsExhausted;
        }
        public struct ArmorEventParametrs
        {
            public float CurrentArmor;
        }
        public struct MuzzleEventParametrs
        {
            public Transform NewMuzzle;
        }
        public struct LevelEventParametrs
        {
            /// <summary>
            /// Both the old and the new level are carried, so a receiver can tell how many levels
            /// were gained in one event: for example, PrevLevel 3 and NewLevel 5 means two levels.
            /// </summary>
            public int PrevLevel;
            public int NewLevel;
        }
        public struct ExpEventParametrs
        {
            public float LevelProgress;
        }
    }
}
