/*
 * In-app purchase contract. Buy takes a product id and a callback that receives
 * IAPResultEventParametrs, the same struct paired with IAPResultEvent. IAPInfo lists come per
 * IAPViewTab, newly available rewards sit in a list that entries can be removed from, and the last
 * ads time can be read and written.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using System;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.IAP
{
    public struct IAPResultEventParametrs
    {
        public List<IAPReward> RewardList;
        public bool Success;
    }

    public enum IAPViewTab
    {
        /// <summary>
        /// None is -1 and Credits is 0, so default(IAPViewTab) is Credits, not None.
        /// </summary>
        None     = -1,
        Credits  = 0,
        Gems     = 100,
        Packages = 200,
    }
    
    public interface IIAPManager : IBean, IEventController<IAPResultEvent, IAPResultEventParametrs>
    {
        void Buy(string id, Action<IAPResultEventParametrs> callback);
        List<IAPInfo> GetInAppsOfType(IAPViewTab vewTab);
        void SetMissionCompliteAction(Action action);
        List<IAPInfo> GetNewAvailableRewards();
        void RemoveRewardFromNewList(IAPInfo rewardInfo);
        DateTime GetLastAdsTime();
        void SetLastAdsTime(DateTime time);
    }
}
