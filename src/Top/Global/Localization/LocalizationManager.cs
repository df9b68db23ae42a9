/*
 * Unity component that holds the translations for the current language and turns texts made of
 * '~'-delimited keys into translated strings. PostResolved runs after the preference and scene
 * managers are injected. It indexes per-language fonts, caches the available localization files,
 * creates the language-changed event controller and switches to the language stored in
 * preferences, English by default. ChangeLanguage reloads the translations through
 * LocalizationFileManager, notifies listeners registered with AddListener and saves the choice.
 * Components such as LocalizedText and LocalizedFont call Translate and GetFontForCurrentLanguage
 * from their listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using UnityEngine;

namespace Brarorix.Top.Global.Localization
{
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager), typeof(ILoadSceneManager))]
    //At the Start time translated current scene texts. Call ChangeLanguage to translate all again or enable LocalizedText component
    public class LocalizationManager : MonoBehaviour, ILocalizationManager, IEventController<LanguageChangedEvent, LanguageChangedEventParametrs>, IPostResolved
    {
        /// <summary>
        /// Inspector-set fonts per language; each LanguageType may appear only once, since
        /// PostResolved adds them with Add.
        /// </summary>
        public LanguageParametrs[] SpecificParametrs;

        public bool WriteUnusedKeysInFiles;

        /// <summary>
        /// Display names for GetLanguageName; any language missing here makes that method throw.
        /// </summary>
        private readonly Dictionary<LanguageType, string> languageNames = new Dictionary<LanguageType, string>
        {
            {LanguageType.En, "English"},
            {LanguageType.Ru, "Русский"},
            {LanguageType.Bn, "বাংলা"},
            {LanguageType.De, "Deutsch"},
            {LanguageType.Fr, "Français"},
            {LanguageType.Es, "Spanish"},
            {LanguageType.It, "Italian"},
            {LanguageType.Ja, "日本語"},
            {LanguageType.Ko, "우리말"},
            {LanguageType.Ms, "بهاس ملايو"},
            {LanguageType.Nl, "Nederlands"},
            {LanguageType.Pt, "Português"},
            {LanguageType.Tr, "Türkçe"},
            {LanguageType.Ur, "اردو\u200E"},
            {LanguageType.Zh, "漢語"}
        };

        /// <summary>
        /// Translations for currentLanguage only, replaced wholesale by ChangeLanguage.
        /// </summary>
        private readonly Dictionary<string, string> translations = new Dictionary<string, string>();
        private readonly Dictionary<LanguageType, LanguageParametrs> typeToParametrs = new Dictionary<LanguageType, LanguageParametrs>();

        /// <summary>
        /// Reusable buffer for the groups Translate splits out, cleared at the start of each call.
        /// </summary>
        private readonly List<string> keysList = new List<string>();
        /// <summary>
        /// Keys Translate failed to find, each recorded once.
        /// </summary>
        private readonly List<string> unusedKeys = new List<string>();

        private readonly LocalizationFileManager fileManager = new LocalizationFileManager();

        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ILoadSceneManager loadSceneManager;

        private EventController<LanguageChangedEvent, LanguageChangedEventParametrs> eventController;

        private LanguageType currentLanguage;
        private Font standartFont;

        public void PostResolved()
        {
            LanguageType startLanguage;

            for (var i = 0; i < SpecificParametrs.Length; i++)
            {
                var parametrs = SpecificParametrs[i];
                typeToParametrs.Add(parametrs.LanguageType, parametrs);
            }

            // Must run before ChangeLanguage below, because FillLanguageDictionary throws for
            // languages not cached here.
            fileManager.InitLocalizationFiles();
            // Created before the first ChangeLanguage, which raises an event through it.
            eventController =
                new EventController<LanguageChangedEvent, LanguageChangedEventParametrs>(loadSceneManager, true);

            // Fallback font for languages without their own font in SpecificParametrs.
            standartFont = Resources.GetBuiltinResource<Font>("Arial.ttf");
            // Resetting to None lets the first ChangeLanguage pass its early return for any stored
            // language except None.
            currentLanguage = LanguageType.None;
            // Key shared with the save in ChangeLanguage; En is used when nothing is stored.
            startLanguage = preferenceManager.LoadValue("LocalizationCurrentLanguage", LanguageType.En);
            ChangeLanguage(startLanguage);
        }

        public LanguageType GetCurrentLanguageType()
        {
            return currentLanguage;
        }

        public void ChangeLanguage(LanguageType newLanguage)
        {
            // Repeating the current language does nothing: no reload, no event and no save.
            if (newLanguage == currentLanguage)
            {
                return;
            }

            currentLanguage = newLanguage;

            // Cleared first because FillLanguageDictionary adds entries and would throw on keys
            // kept from the previous language.
            translations.Clear();
            fileManager.FillLanguageDictionary(currentLanguage, translations);

            // Raised after the dictionary is filled, so listeners that call Translate get the new
            // language.
            eventController.RaiseEvent<LanguageChangedEvent>(new LanguageChangedEventParametrs());
            preferenceManager.SaveValue("LocalizationCurrentLanguage", currentLanguage);
        }

        //Build translation with tags
        public string Translate(string text)
        {
            //split text on keys, that enclosed with spec symbol '~'
            keysList.Clear();
            // Passing false keeps space-only groups, so the spaces between keys survive: "~a~ ~b~"
            // becomes "a", " ", "b", and text without '~' becomes a single key.
            LocalizationUtils.SpliTextOnKeys(text, keysList, false);

            var resultString = new StringBuilder();
            for (var i = 0; i < keysList.Count; i++)
            {
                var key = keysList[i];
                // Starts as the key, so a space-only group, which skips the lookup, is appended
                // unchanged.
                var translation = key;

                // A key that is not found is written out as itself.
                if (!LocalizationUtils.StringIsWhiteSpaces(key)
                    && !translations.TryGetValue(key, out translation))
                {
                    // TryGetValue sets the out value to null on a miss, so the key is restored
                    // here.
                    translation = key;
                    Debug.Log($"Not found treanslation for: '{key}'.");

                    if (!unusedKeys.Contains(key))
                    {
                        unusedKeys.Add(key);
                    }
                }

                resultString.Append(translation);
            }

            // Removes '\r' left from CRLF lines in the CSV files and turns the two characters
            // backslash-n in a translation into a real newline.
            resultString = resultString.Replace("\r", string.Empty).Replace(@"\n", "\n");
            return resultString.ToString();
        }

        //Returns Font for current use
        public Font GetFontForCurrentLanguage()
        {
            return GetFontForLanguage(currentLanguage);
        }

        //Returns font for selected language
        public Font GetFontForLanguage(LanguageType languageType)
        {
            Font resultFont;
            LanguageParametrs parametrs;

            // Uses the language's own font only when one is set; otherwise it falls back to the
            // built-in Arial loaded in PostResolved.
            if (typeToParametrs.TryGetValue(languageType, out parametrs)
                && parametrs.LanguageFont != null)
            {
                resultFont = parametrs.LanguageFont;
            }
            else
            {
                resultFont = standartFont;
            }

            return resultFont;
        }

        //Returns LanguageTypes that have loc files
        public LanguageType[] GetAvaibleLanguages()
        {
            // Lists only languages whose file was found at startup.
            return fileManager.AvaibleLanguages;
        }

        public string GetLanguageName(LanguageType languageType)
        {
            string resultName;
            if (!languageNames.TryGetValue(languageType, out resultName))
            {
                throw new Exception($"Not found language name for type: '{languageType}'.");
            }

            return resultName;
        }

        public void AddListener<TA>(Action<LanguageChangedEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : LanguageChangedEvent
        {
            // Listeners go to the Scene context unless another context is given.
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<LanguageChangedEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : LanguageChangedEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        private LanguageType ParseSystemLanguageToLanguageType(SystemLanguage sysLanguage)
        {
            switch (sysLanguage)
            {
                case SystemLanguage.French:
                    return LanguageType.Fr;
                case SystemLanguage.Russian:
                    return LanguageType.Ru;
                default:
                    return LanguageType.En;
            }
        }

        private void WriteUnusedKeys()
        {
            if (!WriteUnusedKeysInFiles || unusedKeys.Count == 0)
            {
                return;
            }

            fileManager.RefreshLocalizationFiles(unusedKeys.ToArray(), false);
        }

        private void OnApplicationQuit()
        {
        }
    }
}
