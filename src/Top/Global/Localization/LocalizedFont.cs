/*
 * Keeps a UI Text's font matched to the current language. Once the localization manager is
 * injected, it applies the font and then re-applies it on each language change. It listens in the
 * global or the scene event context depending on inGlobalContext.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Preference;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Localization
{
    [RequireComponent(typeof(Text))]
    [PostResolveDependency(typeof(ILocalizationManager))]
    public class LocalizedFont : MonoBehaviour, IPostResolved
    {
        [SerializeField] private bool inGlobalContext;

        [Inject] private ILocalizationManager localizationManager;

        private Text uiText;

        public void PostResolved()
        {
            uiText = GetComponent<Text>();
            ApplyFont();

            localizationManager.AddListener<LanguageChangedEvent>(languageEvent => { ApplyFont(); },
                inGlobalContext ? EventContextType.Global : EventContextType.Scene);
        }

        private void ApplyFont()
        {
            uiText.font = localizationManager.GetFontForCurrentLanguage();
        }
    }
}
