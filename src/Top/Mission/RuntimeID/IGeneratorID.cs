namespace Brarorix.Top.Mission.RuntimeID
{
    /// <summary>
    ///   <para>Provides a way to get a unique identifier</para>
    /// </summary>
    public interface IGeneratorID 
    {
        /// <summary>
        /// Ids must be unique among all runtime objects so every manager can route by id.
        /// </summary>
        int GetUniqueID();
    }
}
