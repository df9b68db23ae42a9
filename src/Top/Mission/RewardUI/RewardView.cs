using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Mission.CommonGameUI;
using UnityEngine;

namespace Brarorix.Top.Mission.RewardUI
{
    /// <summary>
    /// Reward pop-up: one item view (icon and amount) per reward under the holder. OK sends every
    /// icon flying from its item to the HUD and closes the pop-up.
    /// </summary>
    public class RewardView : BaseView, IRewardView
    {
        [SerializeField] private RewardItemView itemViewPrefab;
        [SerializeField] private RectTransform contentHolder;

        [Inject] private IRewardUIController controller;
        [Inject] private ICommonGameView commonGameView;

        private readonly List<RewardItem> shownItems = new List<RewardItem>();
        private readonly List<RewardItemView> itemViews = new List<RewardItemView>();

        public override IUIController GetCurrentController()
        {
            return controller;
        }

        public override ViewType GetViewType()
        {
            return ViewType.PopUp;
        }

        /// <summary>
        /// Destroys the item views of the previous reward.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < itemViews.Count; i++)
            {
                if (itemViews[i] != null)
                {
                    Destroy(itemViews[i].gameObject);
                }
            }

            itemViews.Clear();
            shownItems.Clear();
        }

        /// <summary>
        /// The item view takes the holder's layout scale, as on the map's reward panel.
        /// </summary>
        public void AddRewardItem(RewardItem item)
        {
            RewardItemView itemView = Instantiate(itemViewPrefab);
            itemView.Setup(item.Icon, item.Amount);
            itemView.transform.SetParent(contentHolder, false);

            itemViews.Add(itemView);
            shownItems.Add(item);
        }

        /// <summary>
        /// OK button: each icon flies from its item to the weapon button (weapons and ammo) or to
        /// the map button (the rest), then the pop-up closes.
        /// </summary>
        public void OkButtonClick()
        {
            for (int i = 0; i < shownItems.Count; i++)
            {
                RectTransform itemRect = itemViews[i] != null ? itemViews[i].transform as RectTransform : null;
                if (itemRect != null)
                {
                    commonGameView.RewardVisualize(shownItems[i].Icon, itemRect, shownItems[i].IsWeaponReward);
                }
            }

            Close();
        }
    }
}
