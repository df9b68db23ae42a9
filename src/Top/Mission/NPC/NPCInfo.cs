/*
 * ScriptableObject config for one kind of NPC, edited in the Inspector and read through read-only
 * properties. It groups the prefabs for the live model and the ragdoll, animation setup, health,
 * movement and fraction settings, a sensor box, a weapon list, behaviour choices, drops and sound
 * keys. Two nested serializable classes describe one weapon entry and one drop entry.
 */
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
    [CreateAssetMenu(fileName = "NewNPCInfo", menuName = "Configs/NPCInfo")]
    [System.Serializable]
    public class NPCInfo : ScriptableObject, Brarorix.Top.Common.Database.IInfo
    {
        [SelectiveString("NPC")] [SerializeField] private string npcName;

        [SerializeField] private GameObject modelPrefab;
        [SerializeField] private GameObject ragdollPrefab;
        [SerializeField] private Avatar animatorAvatar;
        [SerializeField] private AnimatorOverrideController pedestiranOverrideAnimator;
        [SerializeField] private AnimatorOverrideController smartOverrideAnimator;
	    /// <summary>
	    /// Defaults for a new asset: 100 health, movement and animation speeds of 1, and the
	    /// Civilian fraction.
	    /// </summary>
	    [SerializeField] private float maxHealth = 100f;
        [SerializeField] private float movementSpeed = 1f;
	    [SerializeField] private float movementAnimationSpeed = 1f;
	    [SerializeField] private FractionType fraction = FractionType.Civilian;
	    [SerializeField] private Vector3 npcShootOffset;

        [Header("Pedestrian config")]
        [SerializeField] private Vector3 forwardSensorOffset = new Vector3(0.002f, 1.076f, 0.87f);
        [SerializeField] private Vector3 sensorHalfExtends = new Vector3(0.4f, 1f, 0.5f);
	    /// <summary>
	    /// Weapons are listed by name, and each entry carries its own position and rotation offset.
	    /// </summary>
	    [SerializeField] private NPCWeaponSettings[] usedWeapons;
        [SerializeField] private NPCBehaviourType preferedBehaviour;
        [SerializeField] private NPCWaitingType waitingAnimType;
	    
	    [SerializeField] private int startPriority;

		/// <summary>
		/// Starts as an empty array rather than null, so a new asset reports no drops.
		/// </summary>
		[SerializeField] private DropPickup[] dropList = new DropPickup[0];
        /// <summary>
        /// Sound keys for hit and taunt vocalizations, picked from the SoundTypes set in the
        /// editor.
        /// </summary>
        [SerializeField] [SelectiveString("SoundTypes")] private string vocalizeHit;
        [SerializeField] [SelectiveString("SoundTypes")] private string vocalizeTaunt;

        /// <summary>
        /// Ids picked from the PedestrianAnimationSet set in the editor.
        /// </summary>
        [SerializeField] [SelectiveString("PedestrianAnimationSet")] private string[] animationSetIdList;
        
        public Vector3 ForwardSensorOffset => forwardSensorOffset;
        public Vector3 SensorHalfExtends => sensorHalfExtends; 
        public GameObject ModelPrefab => modelPrefab;
        public GameObject RagdollPrefab => ragdollPrefab;
        public Avatar AnimatorAvatar => animatorAvatar;
        public AnimatorOverrideController PedestiranOverrideAnimator => pedestiranOverrideAnimator;
        public AnimatorOverrideController SmartOverrideAnimator => smartOverrideAnimator;
        public float MaxHealth => maxHealth;

        public string VocalizeHit => vocalizeHit;
        public string VocalizeTaunt => vocalizeTaunt;
        public float MovementSpeed => movementSpeed;
        public float MovementAnimationSpeed => movementAnimationSpeed;
	    public FractionType Fraction => fraction;
	    public Vector3 NPCShootOffset => npcShootOffset;
		public NPCWeaponSettings[] UsedWeapons => usedWeapons;
	    
        public NPCBehaviourType PreferedBehaviour => preferedBehaviour;            
        public NPCWaitingType WaitingAnimType => waitingAnimType;
	    
        public string[] AnimationSetIdList => animationSetIdList;
	    public int StartPriority => startPriority;
        
        public string GetName() => npcName;
        public DropPickup[] GetDropList() => dropList;

        /// <summary>
        /// Fields are public as well as marked SerializeField, so code can read and write them
        /// directly.
        /// </summary>
        [System.Serializable]
		public class NPCWeaponSettings
		{
			[SelectiveString("NPCWeapon")] [SerializeField] public string weaponName;
			[SerializeField] public Vector3 PositionOffset;
			[SerializeField] public Quaternion RotationOffset;
		}

        /// <summary>
        /// One drop entry: a pickup name and a count, both private and serialized with read-only
        /// access.
        /// </summary>
        [System.Serializable]
        public class DropPickup
        {
            [SerializeField] [SelectiveString("PickupName")]
            private string pickupName;        

            [SerializeField] private int count;
	        
            public string PickupName => pickupName;
            public int Count => count;
        }
    }
}
