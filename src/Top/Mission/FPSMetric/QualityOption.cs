namespace Brarorix.Top.Mission.FPSMetric
{
    /// <summary>
    /// Indexes of the quality configs, from the lowest to the highest, as IQualityManager.SetConfig takes them.
    /// </summary>
    public static class QualityOption
    {
        public const int Low = 0;
        public const int Medium = 1;
        public const int High = 2;
        public const int Ultra = 3;
    }
}
