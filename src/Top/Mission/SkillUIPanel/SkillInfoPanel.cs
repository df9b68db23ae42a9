    /*
     * Fills a skill panel's icon, caption, description, price and progress bar from a SkillInfo,
     * and keeps that SkillInfo so GetInfo can hand it back later. Init must run before GetInfo
     * returns anything but null. ShowInfo flips the extra info panel on or off.
     */
    using UnityEngine;
    using UnityEngine.UI;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public class SkillInfoPanel : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text captionText;
        [SerializeField] private GameObject buyButton;
        [SerializeField] private Text priceText;
        [SerializeField] private Text descrText;
        [SerializeField] private Text infoText;
        [SerializeField] private GameObject infoPanel;
        [SerializeField] private UpgradableValueProgressBar skillProgressBar;

        private SkillInfo curInfo;

        public void Init(SkillInfo info)
        {
            skillProgressBar.Init();
            curInfo = info;
            // A missing icon leaves whatever sprite the Image already shows.
            if(info.Icon)
            {
                this.icon.sprite = info.Icon;
            }
            captionText.text = info.Caption;
            descrText.text = info.Descr;
            infoText.text = info.Descr;

            // Example: with 3 upgrade steps, currentUpgrade 3 is maxed and hides the buy button,
            // while currentUpgrade 1 shows the Price of upgradeInfos[1].
            bool isMaxed = info.currentUpgrade >= info.upgradeInfos.Count;
            if(!isMaxed)
            {
                // When maxed, the price text is not touched and keeps its earlier value, but the
                // buy button holding it is hidden.
                priceText.text = info.upgradeInfos[info.currentUpgrade].Price.ToString();
            }

            buyButton.SetActive(!isMaxed);
            skillProgressBar.SetValue(
                info.currentUpgrade,
                info.currentUpgrade + 1,
                0, info.upgradeInfos.Count);
        }

        public void ShowInfo()
        {
            infoPanel.SetActive(!infoPanel.activeSelf);
        }

        public SkillInfo GetInfo() => curInfo;
    }
}
