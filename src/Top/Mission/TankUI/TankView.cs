/*
 * Tank content view that shows the panel for the active vehicle control type and displays the
 * radio. Opening fills the radio icon and name and turns the radio on, and closing turns it off.
 * NextStation switches the station and refreshes the same two fields.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.Sound.Radio;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.TankUI
{
    public class TankView : BaseView, ITankView
    {
        /// <summary>
        /// Pairs a control type with the panel object shown for it; the list may hold several
        /// entries for one type.
        /// </summary>
        [System.Serializable]
        internal struct TankControllPanel
        {
            [SerializeField] public UIVehicleControlType controllType; 
            [SerializeField] public GameObject panel;
        }
        
        [SerializeField] private List<TankControllPanel> controllPanels;
        
        [SerializeField] private Image radioIcon;
        [SerializeField] private Text radioName;

        [Inject] private ITankUIController controller;
        [Inject] private IRadioManager radioManager;
        
        public override IUIController GetCurrentController()
        {
            return controller;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        public override void Open()
        {
            base.Open();
            // base.Open runs first, then the radio fields are filled before the radio is turned
            // on.
            radioManager.FillContentForRadioView(ref radioIcon, ref radioName);
            radioManager.SetActiveRadio(true);
        }

        public override void Close()
        {
            base.Close();
            radioManager.SetActiveRadio(false);
        }

        public void SetControllType(UIVehicleControlType type)
        {
            // Every panel whose type matches is shown and all others are hidden; a type with no
            // entry hides every panel.
            foreach (TankControllPanel tuple in controllPanels)
            {
                tuple.panel.SetActive(tuple.controllType == type);
            }
        }
        
        public void NextStation()
        {
            radioManager.SwitchStation(true);
            radioManager.FillContentForRadioView(ref radioIcon, ref radioName);
        }
    }
}
