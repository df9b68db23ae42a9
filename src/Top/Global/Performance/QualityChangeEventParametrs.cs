namespace Brarorix.Top.Global.Performance
{
    public partial class QualityManager
    {
        /// <summary>
        /// The payload of a QualityChangeEvent; it carries no data, the new config is read from
        /// the manager.
        /// </summary>
        public struct QualityChangeEventParametrs
        {
        }
    }
}
