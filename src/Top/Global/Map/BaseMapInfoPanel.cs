/*
 * Base for the map info panels. Init hides the panel. RepaintPanel shows both roots and fills the
 * name, icon and description that every map info has. Derived panels call the base repaint, cast
 * the info to their own type and fill their extra fields.
 */
using Brarorix.Top.Common.Pool;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public abstract class BaseMapInfoPanel
    {
        [SerializeField] 
        private RectTransform rootTransform;
        [SerializeField] 
        private RectTransform specificRootTransform;

        [SerializeField] 
        private Text nameText;
        [SerializeField] 
        private Image iconImage;
        [SerializeField] 
        private Text descriptionText;

        public virtual void Init()
        {
            ClosePanel();
        }

        public virtual void RepaintPanel(IBaseMapInfo mapInfo)
        {
            // Any repaint also opens the panel. A null mapInfo fails at the Name read, after both
            // roots are already active.
            rootTransform.gameObject.SetActive(true);
            specificRootTransform.gameObject.SetActive(true);
            nameText.text = mapInfo.Name;
            iconImage.sprite = mapInfo.IconSprite;
            descriptionText.text = mapInfo.Description;
        }

        public virtual void ClosePanel()
        {
            rootTransform.gameObject.SetActive(false);
            specificRootTransform.gameObject.SetActive(false);
        }
    }
}
