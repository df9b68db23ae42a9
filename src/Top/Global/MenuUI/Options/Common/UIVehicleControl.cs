/*
 * Tags a vehicle control layout with its type; the options view matches it against the current
 * control type and passes it on when the layout is chosen.
 */
using UnityEngine;

namespace Brarorix.Top.Global.MenuUI.Options.Common
{
	public class UIVehicleControl : MonoBehaviour
	{
		[SerializeField]
        private UIVehicleControlType uiVehicleControlType;
        public UIVehicleControlType UiVehicleControlType { get => uiVehicleControlType; }
	}
}
