using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Storage;
using UnityEngine;

namespace Brarorix.Top.Global.Stats
{
    [Singleton]
    [PostResolveDependency(typeof(IStorageManager), typeof(ILoadSceneManager), typeof(IDatabaseManager))]
    public class StatsManager : MonoBehaviour, IStatsManager, IPostResolved
    {
        private readonly IDictionary<string, float> resultStatValue = new Dictionary<string, float>();
        private readonly IDictionary<string, float> statSumArg = new Dictionary<string, float>();
        private readonly List<ClothesInfo> equippedClothes = new List<ClothesInfo>();
        private readonly List<StatSkillInfo> equppedSkills = new List<StatSkillInfo>();

        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IStorageManager storageManager;
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private ISlotsManager slotsManager;

        private List<StatTypeInfo> statTypes;
        private List<IInfo> allEquippedItems = new List<IInfo>();
        private EventController<StatsRecalculateEvent, StatsRecalculateEventParametrs> eventController;

        public void PostResolved()
        {
            eventController = new EventController<StatsRecalculateEvent, StatsRecalculateEventParametrs>(loadSceneManager, true);

            statTypes = databaseManager.GetAllInfoByType<StatTypeInfo>();
            
            RecalculateStats();

            slotsManager.AddListener<SlotsEquipmentEvent>(equipmentEvent =>
            {
                RecalculateStats();
            }, EventContextType.Global);
        }

        public float GetStatValue(string statType)
        {
            if (resultStatValue.TryGetValue(statType, out var value))
            {
                return value;
            }
            
            throw new Exception("No such StatType: " + statType);
        }

        public float GetStatModifiers(string statType)
        {
            if (statSumArg.TryGetValue(statType, out var value))
            {
                return value;
            }
            
            throw new Exception("No such StatType: " + statType);
        }



        #region IEventController

        public void AddListener<TA>(System.Action<StatsRecalculateEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : StatsRecalculateEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }
        
        public void RemoveListener<TR>(System.Action<StatsRecalculateEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : StatsRecalculateEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }
        #endregion

        
        private void FindEquippedItems()
        {
            allEquippedItems.Clear();
            equippedClothes.Clear();
            equppedSkills.Clear();
            
            slotsManager.GetAllEquippedItems(ref allEquippedItems);
            for (int i = 0; i < allEquippedItems.Count; i++)
            {
                IInfo equippedItem = allEquippedItems[i];
                ClothesInfo clothes = equippedItem as ClothesInfo;
                if (clothes != null)
                {
                    equippedClothes.Add(clothes);
                }
                else
                {
                    StatSkillInfo statSkillInfo = equippedItem as StatSkillInfo;
                    if (statSkillInfo != null)
                    {
                        equppedSkills.Add(statSkillInfo);
                    }
                }
            }
        }

        private void RecalculateStats()
        {
            FindEquippedItems();
            statSumArg.Clear();
            resultStatValue.Clear();
            
            if (statTypes.Count == 0)
            {
                return;
            }
            
            for (int i = 0; i < statTypes.Count; i++)
            {
                StatTypeInfo stat = statTypes[i];
                statSumArg.Add(stat.GetName(), stat.GetMinArg());
            }
            
            for (int i = 0; i < equippedClothes.Count; i++)
            {
                ClothesInfo clothes = equippedClothes[i];
                for (int j = 0; j < clothes.StatsUpgrade.Length; j++)
                {
                    StatsUpgrade statsUpgrade = clothes.StatsUpgrade[j];
                    if (!statSumArg.ContainsKey(statsUpgrade.StatName))
                    {
                        Debug.LogWarning("Can not find stat with name: " + statsUpgrade.StatName);
                        continue;
                    }

                    statSumArg[statsUpgrade.StatName] += statsUpgrade.Modifier;
                }
            }
            
            for (int i = 0; i < equppedSkills.Count; i++)
            {
                StatSkillInfo skillInfo = equppedSkills[i];
                if (!statSumArg.ContainsKey(skillInfo.StatTypeName))
                {
                    Debug.LogWarning("Can not find stat with name: " + skillInfo.StatTypeName);
                    continue;
                }

                statSumArg[skillInfo.StatTypeName] += skillInfo.IncreaseArg;
            }
            
            for (int i = 0; i < statTypes.Count; i++)
            {
                StatTypeInfo stat = statTypes[i];

                float sum = statSumArg[stat.StatName];
                resultStatValue.Add(stat.StatName, stat.ValueCurve.Evaluate(sum));
            }
            
            eventController.RaiseEvent<StatsRecalculateEvent>(default);
        }
    }

    public class StatsRecalculateEvent : BaseEvent
    {
    }
}
