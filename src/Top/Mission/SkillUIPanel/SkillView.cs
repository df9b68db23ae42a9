using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    /// <summary>
    /// Skills screen with the category buttons, one info panel per skill of the selected category
    /// and the player's level and skill points. All actions go through the controller.
    /// </summary>
    public class SkillView : BaseView, ISkillView
    {
        #region Dependencies

        [Inject]
        private ISkillUIController controller;

        #endregion

        [SerializeField] private List<SkillTypeButton> categoryButtons = new List<SkillTypeButton>();
        [SerializeField] private SkillInfoPanel skillPanelPrefab;
        [SerializeField] private Transform skillPanelHolder;
        [SerializeField] private Text levelText;
        [SerializeField] private Text skillPointsText;

        private List<SkillInfoPanel> skillPanels = new List<SkillInfoPanel>();

        public override IUIController GetCurrentController()
        {
            return controller;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        /// <summary>
        /// The category buttons are wired once; Init adds a listener on each call.
        /// </summary>
        public override void PostResolved()
        {
            base.PostResolved();

            for (int i = 0; i < categoryButtons.Count; i++)
            {
                categoryButtons[i].Init(OnCategoryButtonClick);
            }
        }

        public void UpdateCategoryButtons(ShopCategory category)
        {
            for (int i = 0; i < categoryButtons.Count; i++)
            {
                categoryButtons[i].Refresh(categoryButtons[i].GetCategory() == category);
            }
        }

        /// <summary>
        /// Existing panels are reused in order, missing ones are created under the holder, and
        /// surplus ones are hidden.
        /// </summary>
        public void UpdateSkillList(List<SkillInfo> skills)
        {
            for (int i = 0; i < skills.Count; i++)
            {
                if (i >= skillPanels.Count)
                {
                    skillPanels.Add(CreateSkillPanel());
                }

                skillPanels[i].gameObject.SetActive(true);
                skillPanels[i].Init(skills[i]);
            }

            for (int i = skills.Count; i < skillPanels.Count; i++)
            {
                skillPanels[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Repaints the shown panel of the skill; a skill that is not shown changes nothing.
        /// </summary>
        public void UpdateSkill(SkillInfo item)
        {
            for (int i = 0; i < skillPanels.Count; i++)
            {
                SkillInfo shown = skillPanels[i].GetInfo();
                if (skillPanels[i].gameObject.activeSelf && shown != null
                    && shown.Name == item.Name && shown.Category == item.Category)
                {
                    skillPanels[i].Init(item);
                }
            }
        }

        public void UpdatePlayerInfo(PlayerInfo info)
        {
            levelText.text = info.Level.ToString();
            skillPointsText.text = info.Sp.ToString();
        }

        /// <summary>
        /// The first Button under the panel, in hierarchy order, is its buy button; it asks the
        /// controller to upgrade the skill the panel shows at the time of the click.
        /// </summary>
        private SkillInfoPanel CreateSkillPanel()
        {
            SkillInfoPanel panel = Instantiate(skillPanelPrefab, skillPanelHolder);
            panel.transform.localPosition = Vector3.zero;
            panel.transform.localScale = Vector3.one;

            Button buyButton = panel.GetComponentInChildren<Button>(true);
            if (buyButton)
            {
                buyButton.onClick.AddListener(() => OnSkillUpgradeClick(panel));
            }

            return panel;
        }

        private void OnSkillUpgradeClick(SkillInfoPanel panel)
        {
            controller.OnSkillUpgrade(panel.GetInfo());
        }

        private void OnCategoryButtonClick(ShopCategory category)
        {
            controller.OnSkillCategorySelect(category);
        }
    }
}
