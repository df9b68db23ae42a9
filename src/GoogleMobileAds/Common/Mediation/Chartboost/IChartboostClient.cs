/*
 * Contract for telling the Chartboost mediation adapter whether to restrict data collection.
 */
namespace GoogleMobileAds.Common.Mediation.Chartboost
{
    public interface IChartboostClient
    {
        void RestrictDataCollection(bool shouldRestrict);
    }
}
