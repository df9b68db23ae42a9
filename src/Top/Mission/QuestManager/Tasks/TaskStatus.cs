namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    /// <summary>
    ///   <para>Can the task end with Succes or Failure</para>
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// The final outcome of a task.
        /// </summary>
        Finished,
        Failed
    }
}
