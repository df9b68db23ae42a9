/*
 * Shows the menu toolbar. Opening it starts the menu music through the sound manager, and closing
 * it stops that same track. Its button handlers pass the click on to the IAP view with a chosen
 * tab, to the canvas manager's scene view, or to the main UI view. The money and gems IAP buttons
 * each swap between two sprites to show whether their IAP view is open.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Sound;
using UnityEngine;
using UnityEngine.UI;
using ViewType = Brarorix.Top.Common.PanelManager.UI.ViewType;

namespace Brarorix.Top.Global.MenuUIToolbar
{
    [PostResolveDependency(typeof(ISoundManager))]
    public class MenuToolbarView : BaseView, IMenuToolbarView
    {
        [SerializeField] private Sprite openedIAPViewSprite;

        [SerializeField] private Sprite closedIAPViewSprite;

        [SerializeField] private Image moneyIAPImage;

        [SerializeField] private Image gemsIAPImage;
        
        [SerializeField] private GameObject goToMenuButton;

        [Inject] private IIAPView iapView;

        [Inject] private ICanvasManager canvasManager;

        [Inject] private IMainUIView menuUIView;

        [Inject] private ISoundManager soundManager;

        /// <summary>
        /// Holds the id that Play returned, so Close stops exactly that track. It is reset to 0
        /// after stopping.
        /// </summary>
        private int musicID;

        /// <summary>
        /// The toolbar has no controller of its own, so this always returns null.
        /// </summary>
        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override void Open()
        {
            base.Open();
            musicID = soundManager.Play("Music/MenuMusic");
        }

        public override void Close()
        {
            base.Close();
            soundManager.Stop(musicID);
            musicID = 0;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Toolbar;
        }

        public void SetGoToMenuButtonStatus(bool status)
        {
            goToMenuButton.SetActive(status);
        }
        
        /// <summary>
        /// Uses openedIAPViewSprite when isOpened is true and closedIAPViewSprite otherwise. The
        /// gems method below applies the same rule to gemsIAPImage.
        /// </summary>
        public void ChangeOpenMoneyIAPButton(bool isOpened)
        {
            moneyIAPImage.sprite = isOpened ? openedIAPViewSprite : closedIAPViewSprite;
        }

        public void ChangeOpenGemsIAPButton(bool isOpened)
        {
            gemsIAPImage.sprite = isOpened ? openedIAPViewSprite : closedIAPViewSprite;
        }

        public void PlayButtonClick()
        {
            canvasManager.OpenSceneView();
        }

        public void GoToMenuButtonClick()
        {
            menuUIView.Open();
        }

        public void AddMoneyButtonClick()
        {
            iapView.Open(IAPViewTab.Credits);
        }

        public void AddGemsButtonClick()
        {
            iapView.Open(IAPViewTab.Gems);
        }

        /// <summary>
        /// Opens the same Gems tab that AddGemsButtonClick opens.
        /// </summary>
        public void WatchAdsButtonClick()
        {
            iapView.Open(IAPViewTab.Gems);
        }
    }
}
