using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Storage;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    /// <summary>
    /// Controller behind the skills screen. A skill is the set of StatSkillInfo levels of one stat
    /// type in a skill category; each level is bought with skill points, then owned and equipped,
    /// so the stats manager adds its increase.
    /// </summary>
    [Singleton]
    [PostResolveDependency]
    public class SkillUIController : BaseUIController, ISkillUIController
    {
        #region Dependencies

        [Inject]
        private ISkillView skillView;

        [Inject]
        private IDatabaseManager databaseManager;

        [Inject]
        private IStorageManager storageManager;

        [Inject]
        private ISlotsManager slotsManager;

        [Inject]
        private ILocalizationManager localizationManager;

        #endregion

        private List<SkillInfo> currentSkills = new List<SkillInfo>();

        /// <summary>
        /// Nothing to prepare: the skills are read from the database on each category selection.
        /// </summary>
        public void PostResolved()
        {
        }

        /// <summary>
        /// Shows the player's level and skill points, then the default category.
        /// </summary>
        public override void OnOpen()
        {
            base.OnOpen();

            UpdatePlayerInfo();
            OnSkillCategorySelect();
        }

        /// <summary>
        /// Rebuilds the skills of the category from the database and storage and shows them.
        /// </summary>
        public void OnSkillCategorySelect(ShopCategory category = ShopCategory.SkillPower)
        {
            currentSkills = CreateSkillInfos(category);

            skillView.UpdateCategoryButtons(category);
            skillView.UpdateSkillList(currentSkills);
        }

        /// <summary>
        /// A name that is not in the shown category does nothing.
        /// </summary>
        public void OnSkillSelect(string skillName)
        {
            SkillInfo info = currentSkills.Find(x => x.Name == skillName);
            if (info == null)
            {
                return;
            }

            info.currentUpgrade = GetBoughtLevelCount(GetSkillLevels(info.Category, info.Name));
            skillView.UpdateSkill(info);
        }

        /// <summary>
        /// Buys the next level when the skill is not maxed and the skill points cover its price:
        /// the points are spent, the level is owned and equipped, and the view is refreshed.
        /// Otherwise nothing changes.
        /// </summary>
        public void OnSkillUpgrade(SkillInfo skillInfo)
        {
            if (skillInfo == null || skillInfo.currentUpgrade >= skillInfo.upgradeInfos.Count)
            {
                return;
            }

            int price = skillInfo.upgradeInfos[skillInfo.currentUpgrade].Price;
            if (storageManager.SkillPoints < price)
            {
                return;
            }

            List<StatSkillInfo> levels = GetSkillLevels(skillInfo.Category, skillInfo.Name);
            string levelName = levels[skillInfo.currentUpgrade].GetName();

            storageManager.SkillPoints -= price;
            storageManager.SetItemCount(levelName, 1);
            slotsManager.EquipItem(levelName);

            skillInfo.currentUpgrade++;
            skillInfo.PriceLocalized = GetPriceText(skillInfo);

            skillView.UpdateSkill(skillInfo);
            UpdatePlayerInfo();
        }

        private void UpdatePlayerInfo()
        {
            skillView.UpdatePlayerInfo(new PlayerInfo
            {
                Level = storageManager.Lvl,
                Sp = storageManager.SkillPoints
            });
        }

        /// <summary>
        /// One skill per stat type of the category, ordered by the stat type's sort weight and then
        /// by the database order.
        /// </summary>
        private List<SkillInfo> CreateSkillInfos(ShopCategory category)
        {
            List<StatTypeInfo> statTypes = databaseManager.GetAllInfoByType<StatTypeInfo>();

            List<SkillInfo> result = new List<SkillInfo>();
            foreach (var group in databaseManager.GetAllInfoByShopCategory<StatSkillInfo>(category)
                         .GroupBy(x => x.StatTypeName))
            {
                List<StatSkillInfo> levels = group.OrderBy(x => x.StatLvl).ToList();
                StatSkillInfo first = levels[0];

                SkillInfo info = new SkillInfo
                {
                    Name = group.Key,
                    Category = category,
                    SkillType = statTypes.Find(x => x.GetName() == group.Key),
                    currentUpgrade = GetBoughtLevelCount(levels),
                    Caption = localizationManager.Translate(first.TitleKey),
                    Descr = localizationManager.Translate(first.DescriptionKey),
                    Icon = first.Icon
                };

                foreach (StatSkillInfo level in levels)
                {
                    info.upgradeInfos.Add(new SkillUpgradeInfo
                    {
                        Level = level.StatLvl,
                        incValue = level.IncreaseArg,
                        Price = level.CurrencyPrice
                    });
                }

                info.PriceLocalized = GetPriceText(info);
                result.Add(info);
            }

            return result.OrderBy(x => x.SkillType != null ? x.SkillType.SortWeight : 0).ToList();
        }

        /// <summary>
        /// The levels of one skill in upgrade order, so index n is the level bought after n others.
        /// </summary>
        private List<StatSkillInfo> GetSkillLevels(ShopCategory category, string statTypeName)
        {
            return databaseManager.GetAllInfoByShopCategory<StatSkillInfo>(category)
                .Where(x => x.StatTypeName == statTypeName)
                .OrderBy(x => x.StatLvl)
                .ToList();
        }

        private int GetBoughtLevelCount(List<StatSkillInfo> levels)
        {
            return levels.Count(x => storageManager.IsItemBought(x.GetName()));
        }

        /// <summary>
        /// The next level's price, or empty when the skill is maxed.
        /// </summary>
        private static string GetPriceText(SkillInfo info)
        {
            return info.currentUpgrade < info.upgradeInfos.Count
                ? info.upgradeInfos[info.currentUpgrade].Price.ToString()
                : string.Empty;
        }
    }
}
