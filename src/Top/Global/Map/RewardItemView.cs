using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    /// <summary>
    /// One reward line of a quest on the map: its icon and amount.
    /// </summary>
    public class RewardItemView : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private Text amountText;

        public void Setup(Sprite icon, int amount)
        {
            iconImage.sprite = icon;
            amountText.text = amount.ToString();
        }
    }
}
