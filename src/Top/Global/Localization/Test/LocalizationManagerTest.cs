/*
 * Play-mode tests that load the "LocalizationManagerTest" scene with a substitute preference
 * manager that returns English as the stored language. They check LocalizationManager translations
 * of test keys in English, Russian and French, the language-changed event, and a LocalizedText
 * component in the scene. Teardown destroys every root object left after each test.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Preference;
using NSubstitute;
using NSubstitute.ReturnsExtensions;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.Localization.Test
{
    public class LocalizationManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "LocalizationManagerTest";

        [UnityTest]
        public IEnumerator Invoke_LocalizetionManager_Translation()
        {
            var preferenceManager = Substitute.For<IPreferenceManager>();
            // Registered before LoadScene so that injection hands this substitute to
            // LocalizationManager, whose PostResolved reads the start language from it.
            Mocks.Add<IPreferenceManager>(preferenceManager);
            // Any default argument matches, so the start language is En whatever default is
            // passed.
            preferenceManager.LoadValue("LocalizationCurrentLanguage", Arg.Any<LanguageType>()).Returns(LanguageType.En);

            yield return LoadScene();

            var manager = context.GetBean<ILocalizationManager>();

            preferenceManager.Received(1);

            var firstKey = "testKey1";
            // Splits into "testKey1", " ", "testKey2"; the space passes through, giving "test1
            // test2".
            var twoKeysText = "~testKey1~ ~testKey2~";

            // A plain key without '~' is still translated, since splitting it yields the key
            // itself.
            Assert.That(manager.Translate(firstKey), Is.EqualTo("test1"));
            Assert.That(manager.Translate(twoKeysText), Is.EqualTo("test1 test2"));
        }

        [UnityTest]
        public IEnumerator Invoke_LocalizetionManager_ChangeLanguage()
        {
            var preferenceManager = Substitute.For<IPreferenceManager>();
            Mocks.Add<IPreferenceManager>(preferenceManager);
            preferenceManager.LoadValue("LocalizationCurrentLanguage", Arg.Any<LanguageType>()).Returns(LanguageType.En);

            yield return LoadScene();

            var manager = context.GetBean<ILocalizationManager>();

            var firstKey = "testKey1";
            var twoKeysText = "~testKey1~ ~testKey2~";

            Assert.That(manager.Translate(firstKey), Is.EqualTo("test1"));
            Assert.That(manager.Translate(twoKeysText), Is.EqualTo("test1 test2"));

            // Reloads translations from the Ru file, so the same keys now give the Russian
            // strings.
            manager.ChangeLanguage(LanguageType.Ru);

            Assert.That(manager.Translate(firstKey), Is.EqualTo("тест1"));
            Assert.That(manager.Translate(twoKeysText), Is.EqualTo("тест1 тест2"));
        }

        [UnityTest]
        public IEnumerator Invoke_LocalizetionManager_ChangeLanguageEvents()
        {
            TestUtils
                .Mock<IPreferenceManager>()
                .LoadValue("LocalizationCurrentLanguage", Arg.Any<LanguageType>())
                .Returns(LanguageType.En);

            yield return LoadScene();

            var localizationManager = context.GetBean<ILocalizationManager>();

            var testKey1 = "testKey1";
            var twoKeysText = "~testKey1~ ~testKey2~";

            var translatedString1 = "";
            var translatedString2 = "";

            // Registered in the default Scene context; it translates both texts whenever the
            // language changes.
            localizationManager.AddListener<LanguageChangedEvent>(langEvent =>
            {
                translatedString1 = localizationManager.Translate(testKey1);
                translatedString2 = localizationManager.Translate(twoKeysText);
            });

            localizationManager.ChangeLanguage(LanguageType.Ru);

            // Checked right after ChangeLanguage, so these assertions rely on the listener having
            // run inside that call.
            Assert.That(translatedString1, Is.EqualTo("тест1"));
            Assert.That(translatedString2, Is.EqualTo("тест1 тест2"));

            localizationManager.ChangeLanguage(LanguageType.Fr);

            Assert.That(translatedString1, Is.EqualTo("laTest1"));
            Assert.That(translatedString2, Is.EqualTo("laTest1 laTest2"));
        }

        [UnityTest]
        public IEnumerator Invoke_LocalizetionManager_LocalizedText()
        {
            TestUtils
                .Mock<IPreferenceManager>()
                .LoadValue("LocalizationCurrentLanguage", Arg.Any<LanguageType>())
                .Returns(LanguageType.En);

            yield return LoadScene();

            var localizationManager = context.GetBean<ILocalizationManager>();

            var unityText = Object.FindObjectOfType<LocalizedText>();
            // The component translated its text during scene load, with En as the start language.
            Assert.That(unityText.GetText(), Is.EqualTo("test1 test2 test1 test2"));
            localizationManager.ChangeLanguage(LanguageType.Ru);
            // The component's own language-changed listener has already retranslated from its
            // stored key text.
            Assert.That(unityText.GetText(), Is.EqualTo("тест1 тест2 тест1 тест2"));
        }


        [TearDown]
        public void DestroyEveryObject()
        {
            var allObjects = Object.FindObjectsOfType<GameObject>();
            var i = 0;
            foreach (var obj in allObjects)
            {
                // Only root objects are destroyed, because destroying a root in Unity also
                // destroys its children.
                if (obj == null
                    || obj.transform.parent != null)
                {
                    continue;
                }

                Object.DestroyImmediate(obj);
                i++;
            }

            Debug.LogFormat("{0} objects destroyed", i);
        }
    }
}
