namespace Brarorix.Top.Mission.RuntimeID
{
    /// <summary>
    ///   <para>Providing access to an unique identifier</para>
    /// </summary>
    public interface IWithID
    {
        /// <summary>
        /// The runtime id used for hit, collision and dial routing.
        /// </summary>
        int ID { get;  }

    } 
}
