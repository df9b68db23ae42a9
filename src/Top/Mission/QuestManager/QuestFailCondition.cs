namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    ///   <para>All possible quest fail conditions</para>
    /// </summary>
    public enum QuestFailCondition
    {
        /// <summary>
        /// Any one of these conditions fails the quest it applies to.
        /// </summary>
        PlayerDeath,
        QuestVehicleIsDestroyed,
        AllyIsDead,
        QuestTimeOver
    }
}
