/*
 * Defines relations and fractions, and a manager that reads the relation between two fractions and
 * changes the player's relation by a float.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.Fraction
{
    public enum Relation
    {
        /// <summary>
        /// Hostile is 0, so an unassigned Relation reads as Hostile.
        /// </summary>
        Hostile,
        Neutral,
        Friendly,
    }

    /// <summary>
    /// Player is 0 and Civilian is 1; the other fractions step by ten from 10 to 30.
    /// </summary>
    public enum FractionType
    {
        Player,
        Civilian,

        Police = 10,

        Gangster = 20,

        Army = 30
    }

    public interface IFractionManager : IBean
    {
        Relation GetRelation(FractionType firstFraction, FractionType secondFraction);
        void ChangePlayerRelation(FractionType fraction, float value);
    }
}
