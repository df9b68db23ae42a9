namespace Brarorix.Top.Mission.QuestManager.Test
{
    /// <summary>
    ///   <para>Which of the waits is active.</para>
    /// </summary>
	public enum Wait
    {
        /// <summary>
        /// None means no wait is active.
        /// </summary>
        None, Seconds, Frames
    }
}
