/*
 * Root UI canvas for the global menu, which opens the toolbar plus one content view chosen by
 * GlobalView and closes them again. On resolve it shows the toolbar and main menu, and also opens
 * the privacy policy view while the policy has not been accepted.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PrivacyPolicy;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.ShopUIPanel;

namespace Brarorix.Top.Global.CanvasManager
{
    public class GlobalCanvas : UnityEngine.MonoBehaviour, IGlobalCanvas, IBean, IPostResolved
    {
        [Inject]
        private IPanelManager panelManager;
        [Inject]
        private IShopView shopView;
        [Inject]
        private MainUIPanel.IMainUIView mainUIView;
        [Inject]
        private IMenuToolbarView menuToolbarView;
        [Inject]
        private IPreferenceManager preferenceManager;
        [Inject]
        private IPrivacyPolicyView privacyPolicyView;
        [Inject]
        private IMapView mapView;
        [Inject]
        private IIAPView iapView;

        public void PostResolved()
        {
            if (null != transform.parent)
            {
                throw new System.Exception("Canvas should be root object");
            }

            // A missing key reads as false, so a first launch shows the policy.
            bool policyAccepted = preferenceManager.LoadValue("PrivacyPolicyAcceptedKey", false);

            menuToolbarView.Open();
            mainUIView.Open();

            if(!policyAccepted)
            {
                privacyPolicyView.Open();
            }
        }

        public void OpenGlobalView(GlobalView type)
        {
            menuToolbarView.Open();

            // A type with no case opens only the toolbar.
            switch (type)
            {
                case GlobalView.Menu:
                    mainUIView.Open();
                    break;
                case GlobalView.Shop:
                    shopView.Open();
                    break;
                case GlobalView.Map:
                    mapView.Open();
                    break;
                case GlobalView.IAPCredits:
                    iapView.Open(IAPViewTab.Credits);
                    break;
            }
        }

        public void CloseGlobalView()
        {
            menuToolbarView.Close();
            // Closes whatever content view the panel manager reports as open, not necessarily the
            // one OpenGlobalView opened.
            panelManager.GetCurrentOpenedContentView().Close();
        }
    }
}
