    /*
     * Category tab button that reports its configured ShopCategory to a callback when clicked,
     * optionally sets its caption, and shows or hides its highlight panel through Refresh.
     */
    using Brarorix.Top.Global.Shop;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public class SkillTypeButton : MonoBehaviour
    {
        [SerializeField] private GameObject activePanel;
        [SerializeField] private Text caption;
        [SerializeField] private ShopCategory category = ShopCategory.SkillCommon;

        public ShopCategory GetCategory() => category;

        public void Init(Action<ShopCategory> onClick, string text="")
        {
            // Each Init call adds one more listener, so calling Init twice makes one click invoke
            // the callback twice.
            Button but = GetComponentInChildren<Button>();
            if(but)
            {
                // The lambda reads the category field when clicked, not when Init runs.
                but.onClick.AddListener(() =>
                    { onClick(category); });
            }
            // Null or empty text keeps the caption already set on the Text component.
            if(!string.IsNullOrEmpty(text))
            {
                caption.text = text;
            }
        }

        public void Refresh(bool show)
        {
            activePanel.SetActive(show);
        }
    }
}
