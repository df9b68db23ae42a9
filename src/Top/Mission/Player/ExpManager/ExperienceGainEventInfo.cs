/*
 * Serializable table row giving the experience an event type grants from a required player level
 * upward, plus a bonus fraction that grows with each level.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Player.ExpManager
{
    [Serializable]
    public class ExperienceGainEventInfo
    {
        public int PlayerLevelRequirement;
        public ExperienceGainEventType eventType;
        public float BaseExperience;
        [Range(0,1)]
        public float AdditionalExperiencePercent;
    }
}
