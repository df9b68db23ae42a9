using System;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

namespace Brarorix.Top.Common.GameUtils.CarUtils
{
    public class NPCAnimatorInCarSetuper : MonoBehaviour
    {
        [Serializable]
        public class SpawnedCar
        {
            public GameObject car;
            public GameObject carDriver;
        }

        [HideInInspector] public SpawnedCar spawnedCar;
        
        public VehicleDatabase vehicleDatabase;
        public NPCDatabase npcDatabase;

        [HideInInspector] public int selectedIndexCar;
        [HideInInspector] public int selectedIndexNPC;
        
    }
}
