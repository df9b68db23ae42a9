/*
 * Car HUD view that shows the control panel for the active vehicle control type and the radio
 * station display. The controller drives SetControllType, and the view calls into the radio
 * manager. Open and Close switch the radio on and off. Open and NextStation fill the radio icon
 * and name.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.Sound.Radio;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CarUI
{
    public class CarView : BaseView, ICarView
    {
        /// <summary>
        /// Pairs a control type with the panel shown for it. The list is set up in the inspector.
        /// </summary>
        [Serializable]
        public struct CarControllPanel
        {
            [SerializeField] 
            public UIVehicleControlType controllType;
        
            [SerializeField]
            public GameObject panel;
        }

        [SerializeField] 
        private List<CarControllPanel> controllPanels;

        [SerializeField] 
        private Image radioIcon;

        [SerializeField]
        private Text radioName;

        [Inject]
        private ICarUIController controller;

        [Inject]
        private IRadioManager radioManager;
 
        #region Abstract Method

        public override IUIController GetCurrentController()
        {
            return controller;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        #endregion

        public override void Open()
        {
            base.Open();
            // The radio manager receives the icon and text fields by reference and fills them with
            // the current station.
            radioManager.FillContentForRadioView(ref radioIcon, ref radioName);
            radioManager.SetActiveRadio(true);
        }

        public override void Close()
        {
            base.Close();
            radioManager.SetActiveRadio(false);
        }

        /// <summary>
        /// Each panel whose type matches is shown and every other panel is hidden. With no match,
        /// all panels end up hidden, and two entries with the same type are both shown.
        /// </summary>
        public void SetControllType(UIVehicleControlType type)
        {
            foreach (var panel in controllPanels)
            {
                if (panel.controllType == type)
                {
                    panel.panel.SetActive(true);
                }
                else
                {
                    panel.panel.SetActive(false);
                }
            }
        }

        public void NextStation()
        {
            // Moves to the next station, then refreshes the icon and name so the display shows it.
            radioManager.SwitchStation(true);
            radioManager.FillContentForRadioView(ref radioIcon, ref radioName);
        }
    }
}
