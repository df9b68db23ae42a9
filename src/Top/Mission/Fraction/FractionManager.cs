/*
 * Answers which relation (hostile, neutral or friendly) holds between two factions. A pair that
 * includes the player is scored as a number: the serialized starting value plus an accumulated
 * change kept in preferences, mapped through thresholds at -1 and 1. Any other pair is looked up
 * in a serialized table where the order of the two factions does not matter. PostResolved has to
 * run before lookups so the accumulated changes are loaded, and ChangePlayerRelation writes each
 * new total back under the same "<faction>ChangedPlayerRelation" key.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Global.Preference;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.Fraction
{
    [Singleton]
    public class FractionManager : MonoBehaviour, IFractionManager, IPostResolved
    {
        /// <summary>
        /// Holds a starting player standing per faction in startPlayerRelations, and an accumulated
        /// change in changedPlayerRelations.
        /// </summary>
        [Serializable]
        private class PlayerRelation
        {
            public FractionType FractionType;
            public float RelationValue;
        }
        
        /// <summary>
        /// Fixed relation between two non-player factions; GetNPCRelation matches it in either
        /// order.
        /// </summary>
        [Serializable]
        private class NPCRelation
        {
            public FractionType FirstFraction;
            public FractionType SecondFraction;
            public Relation Relation;
        }
        
        [SerializeField] private PlayerRelation[] startPlayerRelations;

        [SerializeField] private NPCRelation[] npcRelations;

        [Inject]
        private IPreferenceManager preferenceManager;
        
        /// <summary>
        /// Running totals of player relation changes, one entry per faction after PostResolved.
        /// Entries are changed in place by ChangePlayerRelation, so the list holds the live values.
        /// </summary>
        private readonly List<PlayerRelation> changedPlayerRelations = new List<PlayerRelation>();

        /// <summary>
        /// Runs after injection, so preferenceManager is set. Adds one entry for every enum value,
        /// using 0 when nothing was saved for that faction.
        /// </summary>
        public void PostResolved()
        {
            var fractionValues = Enum.GetValues(typeof(FractionType));
            
            for (var i = 0; i < fractionValues.Length; i++)
            {
                var fractionType = (FractionType) fractionValues.GetValue(i);
                var changedRelationValue = preferenceManager.LoadValue(fractionType + "ChangedPlayerRelation", 0f);
                
                changedPlayerRelations.Add(new PlayerRelation
                {
                    FractionType = fractionType,
                    RelationValue = changedRelationValue
                });
            }
        }
        
        /// <summary>
        /// The player is checked on both sides, so GetRelation(Player, X) and GetRelation(X,
        /// Player) give the same answer.
        /// </summary>
        public Relation GetRelation(FractionType firstFraction, FractionType secondFraction)
        {
            if (firstFraction == FractionType.Player)
            {
                return GetPlayerRelation(secondFraction);
            }

            if (secondFraction == FractionType.Player)
            {
                return GetPlayerRelation(firstFraction);
            }

            return GetNPCRelation(firstFraction, secondFraction);
        }

        /// <summary>
        /// Adds the delta to the stored total and saves the total, not the delta. Example: a loaded
        /// value of -1 plus 1 saves 0.
        /// </summary>
        public void ChangePlayerRelation(FractionType fraction, float value)
        {
            var changedRelation = GetChangedPlayerRelation(fraction);

            changedRelation.RelationValue += value;
            
            preferenceManager.SaveValue(fraction + "ChangedPlayerRelation", changedRelation.RelationValue);
        }
        
        /// <summary>
        /// Linear scan in which the first entry matching either order wins. A pair with no entry is
        /// Neutral.
        /// </summary>
        private Relation GetNPCRelation(FractionType firstFraction, FractionType secondFraction)
        {
            for (var i = 0; i < npcRelations.Length; i++)
            {
                var data = npcRelations[i];
                
                if ((data.FirstFraction == firstFraction && data.SecondFraction == secondFraction) ||
                    (data.FirstFraction == secondFraction && data.SecondFraction == firstFraction))
                {
                    return data.Relation;
                }
            }
            
            return Relation.Neutral;
        }

        /// <summary>
        /// Only factions listed in startPlayerRelations are scored; any other faction is Neutral
        /// even if changes have built up for it. Example: a start of 0.5 plus a change of 0.6 gives
        /// 1.1, which is Friendly.
        /// </summary>
        private Relation GetPlayerRelation(FractionType fraction)
        {
            for (var i = 0; i < startPlayerRelations.Length; i++)
            {
                var data = startPlayerRelations[i];

                if (data.FractionType == fraction)
                {
                    return RelationValueToRelation(data.RelationValue + GetChangedPlayerRelationValue(fraction));
                }
            }
            
            return Relation.Neutral;
        }

        /// <summary>
        /// Both thresholds are inclusive: exactly -1 is Hostile and exactly 1 is Friendly. Anything
        /// strictly between them is Neutral.
        /// </summary>
        private Relation RelationValueToRelation(float value)
        {
            if (value <= -1f)
            {
                return Relation.Hostile;
            }

            if (value >= 1f)
            {
                return Relation.Friendly;
            }

            return Relation.Neutral;
        }

        /// <summary>
        /// Returns the existing entry itself so the caller's `+=` is kept. When the faction is
        /// missing, it adds and returns a zero entry.
        /// </summary>
        private PlayerRelation GetChangedPlayerRelation(FractionType fractionType)
        {
            for (var i = 0; i < changedPlayerRelations.Count; i++)
            {
                var changedRelation = changedPlayerRelations[i];

                if (changedRelation.FractionType == fractionType)
                {
                    return changedRelation;
                }
            }

            var newRelation = new PlayerRelation
            {
                FractionType = fractionType,
                RelationValue = 0
            };
            
            changedPlayerRelations.Add(newRelation);

            return newRelation;
        }

        /// <summary>
        /// Read-only counterpart of GetChangedPlayerRelation. It adds no entry and gives 0 when the
        /// faction is missing.
        /// </summary>
        private float GetChangedPlayerRelationValue(FractionType fractionType)
        {
            for (var i = 0; i < changedPlayerRelations.Count; i++)
            {
                var changedRelation = changedPlayerRelations[i];

                if (changedRelation.FractionType == fractionType)
                {
                    return changedRelation.RelationValue;
                }
            }

            return 0f;
        }
    }
}
