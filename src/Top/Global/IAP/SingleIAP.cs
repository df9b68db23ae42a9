using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Global.IAP
{
    /// <summary>
    /// Data for one purchase offer, edited in the inspector.
    /// </summary>
    [Serializable]
    public class SingleIAP
    {
        public string Id;
        public string NameKey;
        public Sprite ContentSprite;

        /// <summary>
        /// The misspelled field name is the serialized key. Renaming it loses saved values.
        /// </summary>
        public IAPViewTab VewTab;
        public IAPGroupType GroupType;

        public SpecialOfferType SpecialOffer;
        public string SpecialOfferText;

        public bool IsRecommend;             // Рекомандуемая
        public float AvailableTime;          // Время доступности
        public int RequiredRoundId;          // Требуемый индекс раунда
        public string RequiredIAP;           // Требуемый Id iap

        public List<IAPReward> RewardList;

        /// <summary>
        /// Percentage stored as a whole number.
        /// </summary>
        public int VipBonusPercent;         // Процент получения бонуса доступа к вип

        /// <summary>
        /// Id used when sending analytics.
        /// </summary>
        public string AnalyticId; // Id which is needed for sending analytics
    }
}
