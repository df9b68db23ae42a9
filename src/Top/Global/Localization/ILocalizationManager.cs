/*
 * Localization contract. It holds a current LanguageType, changes it (with LanguageChangedEvent as
 * its event pairing), translates strings, and supplies a Unity Font for any language or for the
 * current one, along with the available languages and their names.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using UnityEngine;

namespace Brarorix.Top.Global.Localization
{
    public interface ILocalizationManager : IBean, IEventController<LanguageChangedEvent, LanguageChangedEventParametrs>
    {
        LanguageType  GetCurrentLanguageType();
        void          ChangeLanguage(LanguageType newLanguage);
        string        Translate(string text);
        Font          GetFontForCurrentLanguage();
        Font          GetFontForLanguage(LanguageType languageType);
        LanguageType[]GetAvaibleLanguages();
        string        GetLanguageName(LanguageType languageType);
    }
}
