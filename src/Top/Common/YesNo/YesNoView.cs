/*
 * A two-button confirmation popup. A caller opens it with either a full YesNoViewConfig or a
 * message and two actions merged into a built-in default config. RepaintConfig applies the config:
 * the highlight state picks each button's sprite and colour, keys are translated through the
 * injected localization manager, and the top image and button icons appear only when a sprite is
 * given. A click runs that button's stored action and then closes the view. Close clears both
 * stored actions.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Common.YesNo
{
    public class YesNoView : BaseView, IYesNoView
    {
        [SerializeField] private Sprite standartButtonSprite;
        [SerializeField] private Sprite higlightedButtonSprite;
        [SerializeField] private Color standartButtonColor;
        [SerializeField] private Color highlitedButtonColor;

        [SerializeField] private ButtonStaff firstButtonStaff;
        [SerializeField] private ButtonStaff secondButtonStaff;
        [SerializeField] private Image topImage;
        [SerializeField] private Text messageText;

        [Inject] private ILocalizationManager localizationManager;

        /// <summary>
        /// Shared default: OpenWithStandardConfig overwrites its message and both actions on every
        /// call, so those values remain until the next standard open.
        /// </summary>
        private YesNoViewConfig defaultConfig = new YesNoViewConfig()
        {
            FirstButtonConfig = new YesNoButtonConfig()
            {
                ButtonTextKey = "YES",
                IsHighlight = true,
                ButtonSprite = null,
                ClickAction = null
            },
            SecondButtonConfig = new YesNoButtonConfig()
            {
                ButtonTextKey = "NO",
                IsHighlight = false,
                ButtonSprite = null,
                ClickAction = null
            },
            TopImage = null,            
            MessageKey = "ARE YOU SURE?"
        };

        /// <summary>
        /// Dropping both actions means a later open must supply new ones before a click does
        /// anything beyond closing.
        /// </summary>
        public override void Close()
        {
            base.Close();
            firstButtonStaff.ButtonAction = null;
            secondButtonStaff.ButtonAction = null;
        }

        /// <summary>
        /// The popup has no UI controller of its own.
        /// </summary>
        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.PopUp;
        }

        public void OpenWithSpecificConfig(YesNoViewConfig viewConfig)
        {
            // Open comes before RepaintConfig in both entry points, so the content is set on the
            // view after it is opened.
            Open();
            RepaintConfig(viewConfig);
        }

        public void OpenWithStandardConfig(string message, Action yesAction, Action noAction)
        {
            Open();
            defaultConfig.MessageKey = message;
            defaultConfig.FirstButtonConfig.ClickAction = yesAction;
            defaultConfig.SecondButtonConfig.ClickAction = noAction;
            RepaintConfig(defaultConfig);
        }

        public void FirstButtonClick()
        {
            // A null action just closes the popup; Close then clears both stored actions.
            if (firstButtonStaff.ButtonAction != null)
            {
                firstButtonStaff.ButtonAction.Invoke();
            }

            Close();
        }

        public void SecondButtonClick()
        {
            if (secondButtonStaff.ButtonAction != null)
            {
                secondButtonStaff.ButtonAction.Invoke();
            }

            Close();
        }

        private void RepaintConfig(YesNoViewConfig viewConfig)
        {
            SpecifyButton(firstButtonStaff, viewConfig.FirstButtonConfig);
            SpecifyButton(secondButtonStaff, viewConfig.SecondButtonConfig);
            // The cast uses UnityEngine.Object's bool conversion, which is false for a null or
            // destroyed sprite, and a false value also hides the image object.
            bool needShowTopImage = (bool)viewConfig.TopImage;
            topImage.sprite = needShowTopImage ? viewConfig.TopImage : null;
            topImage.gameObject.SetActive(needShowTopImage);
            messageText.text = localizationManager.Translate(viewConfig.MessageKey);
        }

        private void SpecifyButton(ButtonStaff button, YesNoButtonConfig buttonConfig)
        {
            // Highlight selects the matching sprite and colour pair, so the default config shows
            // YES highlighted and NO in the standard style.
            button.Button.image.sprite = buttonConfig.IsHighlight ? higlightedButtonSprite : standartButtonSprite;
            button.Button.image.color = buttonConfig.IsHighlight ? highlitedButtonColor : standartButtonColor;
            button.ButtonText.text = localizationManager.Translate(buttonConfig.ButtonTextKey);
            button.ButtonAction = buttonConfig.ClickAction;
            // Same Object-to-bool conversion: the icon's parent is shown only when the config has
            // a sprite.
            button.ButtonImage.transform.parent.gameObject.SetActive(buttonConfig.ButtonSprite);
            button.ButtonImage.sprite = buttonConfig.ButtonSprite;
        }
    }

    /// <summary>
    /// Inspector-wired references for one button; ButtonAction is a delegate Unity does not
    /// serialize, so it holds only what SpecifyButton stores at runtime.
    /// </summary>
    [Serializable]
    internal class ButtonStaff
    {
        public Button Button;
        public Text ButtonText;
        public Image ButtonImage;
        public Action ButtonAction;
    }
}
