/*
 * One row of the info list: Init sets its icon and title and hides whichever part has nothing to
 * show.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.MenuUI.InfoUIPanel
{
	public class InfoItem : MonoBehaviour
    {
        public Image TitleImage;
        public Text TitleText;

		public void Init(Sprite icon, string title)
		{
            TitleImage.sprite = icon;
			TitleImage.gameObject.SetActive(icon != null);
            TitleText.text = title;           
			// Only the empty string hides the text; a null title leaves it active.
			TitleText.gameObject.SetActive(title != string.Empty);
		}
	}
}
