/*
 * Wraps one SingleIAP definition and pairs it with mutable per-item state: a price string, an
 * availability flag and an expiry time. All other properties read straight through to the wrapped
 * entry, so changes to the definition show up here.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Global.IAP
{
    public class IAPInfo
    {
        public string Price;

        public bool Available;

        /// <summary>
        /// MaxValue is the default, so an entry with no expiry set never counts as expired by date.
        /// </summary>
        public DateTime ExpireTime = DateTime.MaxValue;

        private readonly SingleIAP singleIap;

        public IAPInfo(SingleIAP iap)
        {
            singleIap = iap;
        }

        public string Id
        {
            get { return singleIap.Id; }
        }

        public string NameKey
        {
            get { return singleIap.NameKey; }
        }
        
        public Sprite ContentSprite
        {
            get { return singleIap.ContentSprite; }
        }

        public SpecialOfferType SpecialOfferType
        {
            get { return singleIap.SpecialOffer; }
        }

        public string SpecialOfferText
        {
            get { return singleIap.SpecialOfferText; }
        }

        public bool IsRecommend
        {
            get { return singleIap.IsRecommend; }
        }

        public IAPGroupType GroupType
        {
            get { return singleIap.GroupType; }
        }

        public IAPViewTab ViewTab
        {
            // Reads the field spelled VewTab on SingleIAP.
            get { return singleIap.VewTab; }
        }

        public string RequiredIap
        {
            get { return singleIap.RequiredIAP; }
        }

        public int RequiredRoundId
        {
            get { return singleIap.RequiredRoundId; }
        }

        public float AvailableTime
        {
            get { return singleIap.AvailableTime; }
        }

        public int VipBonusPercent
        {
            get { return singleIap.VipBonusPercent; }
        }

        public IAPReward FirstReward
        {
            // Reads index 0 of RewardList, so that list must hold at least one reward or the
            // indexer throws.
            get { return singleIap.RewardList[0]; }
        }
    }
}
