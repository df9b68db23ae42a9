/*
 * Content view whose launch button SetLaunchVisible shows or hides. Its injected controller is
 * what GetCurrentController returns.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.AirUI
{
    public class AirView : BaseView, IAirView
    {  
        public override IUIController GetCurrentController()
        {
            return controller;
        }
        
        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        [SerializeField] private GameObject launchButton;
        public void SetLaunchVisible(bool visible)
        {
            launchButton.SetActive(visible);
        }
        
        [Inject] private IAirUIController controller;
    }
}
