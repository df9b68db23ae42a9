namespace Brarorix.Top.Mission.RuntimeID
{
    /// <summary>
    ///   <para>Provides checking the presence of an instance with id</para>
    /// </summary>
    public interface ICheckID
    {
        /// <summary>
        /// Lets a dialer ask each manager whether it owns the object with a given id.
        /// </summary>
        bool IsContainsID(int id);
    }
}
