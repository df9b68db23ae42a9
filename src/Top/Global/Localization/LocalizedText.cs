/*
 * Translates a UI Text in place. Once the localization manager is injected, it translates the
 * Text's content and sets the language font. It does both again on each language change, listening
 * in the global or the scene context depending on inGlobalContext.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Localization
{
    //Localize parent canvas UI text.
    //First, call LocalizationEditor and generate keys
    //than translate spreadSheet and aply with LocalizationFileManeger
    [RequireComponent(typeof(Text))]
    [PostResolveDependency(typeof(ILocalizationManager))]
    public class LocalizedText : MonoBehaviour, IPostResolved
    {
        [SerializeField] private bool inGlobalContext;

        [Inject] private ILocalizationManager localizationManager;

        private Text uiText;
        private string keyString;

        public void PostResolved()
        {
            uiText = GetComponent<Text>();
            // The original content is kept as the key text, so each later translation starts from
            // the keys rather than from an already translated string.
            keyString = uiText.text;
            TranslateText();

            localizationManager.AddListener<LanguageChangedEvent>(languageEvent => { TranslateText(); },
                inGlobalContext ? EventContextType.Global : EventContextType.Scene);
        }

        public string GetText()
        {
            return uiText.text;
        }

        private void TranslateText()
        {
            uiText.text = localizationManager.Translate(keyString);
            uiText.font = localizationManager.GetFontForCurrentLanguage();
        }
    }
}
