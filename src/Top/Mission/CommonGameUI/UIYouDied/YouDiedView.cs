/*
 * Death screen content view with no controller of its own. Each Open, after the base view opens,
 * looks up messageKey in the localization manager and writes the same translated text into every
 * label, so the language in effect at opening time is used.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CommonGameUI.UIYouDied
{
    public class YouDiedView : BaseView, IYouDiedView
    {
        [SerializeField] private string messageKey;
        [SerializeField] private Text[] youDiedTexts;
        [Inject] private ILocalizationManager localizationManager;

        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        public override void Open()
        {
            base.Open();
            var messageText = localizationManager.Translate(messageKey);
            for (var i = 0; i < youDiedTexts.Length; i += 1)
            {
                youDiedTexts[i].text = messageText;
            }
        }
    }
}
