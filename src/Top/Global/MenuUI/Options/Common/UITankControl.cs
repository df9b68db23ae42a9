/*
 * Tags a tank control layout with its type, set in the inspector; the options view reads it to
 * save and restore the choice.
 */
using UnityEngine;

namespace Brarorix.Top.Global.MenuUI.Options.Common
{
	public class UITankControl : MonoBehaviour
	{
        [SerializeField]
        private UITankControlType uiTankControlType;
        public UITankControlType UiTankControlType { get => uiTankControlType; }
	}
}
