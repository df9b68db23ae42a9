/*
 * Tracks player experience and level. Experience is saved as a float preference and the level in
 * storage, and an animation curve maps total experience to a fractional level. Experience comes in
 * either as a raw amount or as an event type looked up in a level-gated table. After each gain it
 * saves the total, grants skill points and raises a level-up event for any levels crossed, then
 * raises an experience event with the progress toward the next level. PostResolved must run before
 * any gain, since it creates the event controller and loads the saved values.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Storage;
using UnityEngine;

namespace Brarorix.Top.Mission.Player.ExpManager
{
    [Singleton][PostResolveDependency(typeof(ILoadSceneManager), typeof(IStorageManager))]
    public class ExpManager : MonoBehaviour, IPostResolved, IExpManager, IEventController<PlayerEvent, PlayerEventParametrs>
    {
        [SerializeField] private int skillPointsPerLevel = 5;
        [SerializeField] private List<ExperienceGainEventInfo> expGainInfos = new List<ExperienceGainEventInfo>();
        [Header("Experience prizes")] 
        [SerializeField] private AnimationCurve expToLevelCurve;

        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private IStorageManager storageManager;
        [Inject] private IPreferenceManager preferenceManager;
        
        private EventController<PlayerEvent, PlayerEventParametrs> eventController;

        private int currentLevel;
        private float currentExp;
        
        public void PostResolved()
        {
            eventController = new EventController<PlayerEvent, PlayerEventParametrs>(loadSceneManager, true);
            currentLevel = storageManager.Lvl;
            currentExp = preferenceManager.LoadValue<float>("PlayerExperience", 0f);
            // A fresh save, with level 0 and no experience, takes its starting level from the
            // curve at zero experience.
            if (currentLevel == 0 && currentExp == 0) {
                var newLvl = GetLevelForExp(currentExp);
                storageManager.Lvl = newLvl;
                currentLevel = newLvl;
            }
        }
        
        public void AddExperience(ExperienceGainEventType expEventType)
        {
            var actualInfo = GetActualInfo(expEventType);
            // Equals base times (1 + percent times level): base 10, percent 0.1 and level 3 give
            // 10 + 0.1·3·10 = 13.
            var expValue = actualInfo.BaseExperience +
                           actualInfo.AdditionalExperiencePercent * currentLevel * actualInfo.BaseExperience;
            AddExperience(expValue);
        }

        public void AddExperience(float value)
        {
            currentExp += value;
            // The total is saved on every gain, and the level check runs before the event so the
            // progress it reports uses the updated level.
            preferenceManager.SaveValue<float>("PlayerExperience", currentExp);
            CheckLevel(currentExp);
            
            eventController.RaiseEvent<PlayerAddExpEvent>(new PlayerEventParametrs(){ExpParametrs = new PlayerEventParametrs.ExpEventParametrs()
            {
                LevelProgress = GetLevelProgress()
            }});
        }

        public float GetLevelProgress()
        {
            // Example: a curve value of 2.7 at level 2 gives a progress of 0.7.
            return expToLevelCurve.Evaluate(currentExp) - currentLevel;
        }
        
        public int GetCurrentLevel()
        {
            return currentLevel;
        }

        public void AddListener<TA>(Action<PlayerEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : PlayerEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<PlayerEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : PlayerEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }
        
        public int GetLevelForExp(float newExp)
        {
            // Truncation drops the fraction, so a curve value of 2.7 becomes level 2.
            return (int) System.Math.Truncate(expToLevelCurve.Evaluate(newExp));
        }
        
        private ExperienceGainEventInfo GetActualInfo(ExperienceGainEventType expEventType)
        {
            ExperienceGainEventInfo outInfo = null;

            for (int i = 0; i < expGainInfos.Count; i++)
            {
                var info = expGainInfos[i];
                // Picks the entry for this event type with the highest requirement not above the
                // current level, and the first listed wins a tie; at level 3, entries requiring 0
                // and 5 yield the 0 entry.
                if (info.eventType == expEventType && info.PlayerLevelRequirement <= currentLevel)
                {
                    if (outInfo == null || info.PlayerLevelRequirement > outInfo.PlayerLevelRequirement)
                        outInfo = info;
                }
            }

            if (outInfo == null)
                throw new Exception($"Can not find experience gain info: '{expEventType}' for player level: '{currentLevel}'.");
            
            return outInfo;
        }

        private void CheckLevel(float newExp)
        {
            var newLvl = GetLevelForExp(newExp);
            var lvlDelta = newLvl - currentLevel;
            
            // Only increases are handled; a lower curve value leaves the level unchanged.
            if (lvlDelta > 0)
            {
                LevelUp(lvlDelta);
                eventController.RaiseEvent<PlayerLevelUpEvent>(new PlayerEventParametrs()
                    {LevelParametrs = new PlayerEventParametrs.LevelEventParametrs()
                        {PrevLevel = currentLevel, NewLevel = newLvl}});

                currentLevel = newLvl;
                storageManager.Lvl = currentLevel;
            }
        }

        private void LevelUp(int upCount)
        {
            // Points scale with the number of levels crossed: a two-level jump at 5 points per
            // level adds 10.
            storageManager.SkillPoints += skillPointsPerLevel * upCount;
        }
    }
}
