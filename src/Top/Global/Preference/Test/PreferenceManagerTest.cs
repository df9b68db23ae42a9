/*
 * Play-mode integration tests for the preference manager, taken from the injection context of a
 * loaded test scene. The first test saves values and reads them back at once. The second test
 * saves a large batch and records a baseline of frame times. It then saves more values and calls
 * EmergencySave, and asserts that this produced a frame spike. Finally it reloads the scene and
 * checks that both batches can still be read. Before and after each run, the PlayerPrefs entries
 * are deleted using the same "Test" prefix that the key builder mock applies.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;


namespace Brarorix.Top.Global.Preference.Test
{
    public class PreferenceManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "PreferenceManagerTestScene";

        /// <summary>
        /// Holds an int and a string so the tests can check that an object value comes back from a
        /// save and load with both fields intact.
        /// </summary>
        private class PreferenceTestPrimitive
        {
            public int Index;
            public string Name;

            public PreferenceTestPrimitive()
            {
            }
            
            public PreferenceTestPrimitive(int index, string name)
            {
                Index = index;
                Name = name;
            }
        }
        
        /// <summary>
        /// The first phase saves strings 0 to 499 and the second saves 500 to 999. Together they
        /// cover the 1000 string keys that get cleared.
        /// </summary>
        const int StringsCount = 500;
        /// <summary>
        /// Seconds to wait after the first batch while the recorder keeps collecting the baseline
        /// frame times.
        /// </summary>
        const float SerializationWaitingDelay = 3.5f;

        [UnityTest]
        public IEnumerator Saving_and_loading_from_cash()
        {
            ISerializationKeyBuilder keysBuilderMock = TestUtils.Mock<ISerializationKeyBuilder>();
            // The stored names become "Test" plus the key, for example "int" becomes "Testint",
            // and the postfix entry becomes "TestKeys". ClearTestData deletes exactly these names.
            keysBuilderMock.BuildKey(Arg.Any<string>()).Returns(x => "Test" + x.Arg<string>());
            keysBuilderMock.GetSerializationPostfix().Returns("Keys");
            yield return LoadScene();
            IPreferenceManager preferenceManager = this.context.GetBean<IPreferenceManager>();
            // Deletes entries left by earlier runs, so stale values cannot satisfy the asserts.
            ClearTestData(keysBuilderMock, new [] { "int", "float", "string", "testPrimitive"});

            preferenceManager.SaveValue("int", 10);
            preferenceManager.SaveValue("float", 256.512f);
            preferenceManager.SaveValue("string", "Place your ads here!");
            preferenceManager.SaveValue("testPrimitive", new PreferenceTestPrimitive(128, "Troglodyte"));

            // Each load runs right after its save, with no yield in between, so the values must
            // come back within the same frame.
            int loadedInt = preferenceManager.LoadValue("int", 0);
            float loadedFloat = preferenceManager.LoadValue("float", 0f);
            string loadedString = preferenceManager.LoadValue("string", "");
            // The default is null, so a missing entry fails with a NullReferenceException at
            // loadedPrimitive.Index rather than with an assertion message.
            PreferenceTestPrimitive loadedPrimitive = preferenceManager.LoadValue<PreferenceTestPrimitive>("testPrimitive", null);

            Assert.That(loadedInt, Is.EqualTo(10));
            Assert.That(loadedFloat, Is.EqualTo(256.512f));
            Assert.That(loadedString, Is.EqualTo("Place your ads here!"));
            Assert.That(loadedPrimitive.Index, Is.EqualTo(128));
            Assert.That(loadedPrimitive.Name, Is.EqualTo("Troglodyte"));
            
            ClearTestData(keysBuilderMock, new [] { "int", "float", "string", "testPrimitive" });
            
            yield return null;
        }

        [UnityTest]
        public IEnumerator Saving_and_loading_from_prefs()
        {
            ISerializationKeyBuilder keysBuilderMock = TestUtils.Mock<ISerializationKeyBuilder>();
            keysBuilderMock.BuildKey(Arg.Any<string>()).Returns(x => "Test" + x.Arg<string>());
            keysBuilderMock.GetSerializationPostfix().Returns("Keys");
            yield return LoadScene();
            IPreferenceManager preferenceManager = this.context.GetBean<IPreferenceManager>();
            // The recorder began recording in PostResolved when the scene loaded, so the first
            // record covers every frame since then.
            IFrameTimeRecorder recorder = this.context.GetBean<IFrameTimeRecorder>();
            
            var keysToClear = new List<string>();
            keysToClear.Add("int");
            keysToClear.Add("float");
            keysToClear.Add("testPrimitive");
            for (int i = 0; i < 1000; i++)
            {
                keysToClear.Add("string" + i);
            }
            ClearTestData(keysBuilderMock, keysToClear.ToArray());

            preferenceManager.SaveValue("int", 10);
            preferenceManager.SaveValue("float", 256.512f);
            preferenceManager.SaveValue("testPrimitive", new PreferenceTestPrimitive(128, "Troglodyte"));
            for (int i = 0; i < StringsCount; i++)
            {
                preferenceManager.SaveValue("string" + i, "Place your ads here!");
            }
            // The StopRecord below would give null if no recording were running, and Count would
            // then throw.
            yield return new WaitForSeconds(SerializationWaitingDelay);
            //calculate average frame time
            List<float> recordsBeforeAdd = recorder.StopRecord();
            float averageFrameTime = 0;
            for (int i = 0; i < recordsBeforeAdd.Count; i++)
            {
                averageFrameTime += recordsBeforeAdd[i];
            }

            // Float division by Count; with zero frames recorded the average becomes NaN.
            averageFrameTime /= recordsBeforeAdd.Count;
            float maxFrameTime1 = recordsBeforeAdd.Max();

            // Restarting clears the baseline list. The baseline's average and maximum were already
            // computed, so they are kept.
            recorder.StartRecord();
            preferenceManager.SaveValue("int", 20);
            preferenceManager.SaveValue("float", 512.1024f);
            for (int i = StringsCount; i < 1000; i++)
            {
                preferenceManager.SaveValue("string" + i, "More ads right there!");
            }

            yield return new WaitForSeconds(1.0f);
            // A short wait after EmergencySave lets the frames around it be included in records2.
            preferenceManager.EmergencySave();
            yield return new WaitForSeconds(0.1f);
            var records2 = recorder.StopRecord();
            
            // The test loads a blank scene in Single mode and then the test scene again. The
            // manager is fetched anew, and the loads below must then find values saved before the
            // reload.
            yield return LoadScene("PreferenceManagerTestBlankScene", LoadSceneMode.Single);
            yield return LoadScene();
            
            preferenceManager = this.context.GetBean<IPreferenceManager>();

            int loadedInt = preferenceManager.LoadValue("int", 0);
            float loadedFloat = preferenceManager.LoadValue("float", 0f);
            // "string1" checks the first batch, and "string" + StringsCount ("string500") checks
            // the second batch.
            string loadedString = preferenceManager.LoadValue("string1", "");
            string loadedLastString = preferenceManager.LoadValue("string" + StringsCount, "");
            PreferenceTestPrimitive loadedPrimitive = preferenceManager.LoadValue<PreferenceTestPrimitive>("testPrimitive", null);

            Assert.That(loadedInt, Is.EqualTo(20));
            Assert.That(loadedFloat, Is.EqualTo(512.1024f));
            Assert.That(loadedString, Is.EqualTo("Place your ads here!"));
            Assert.That(loadedLastString, Is.EqualTo("More ads right there!"));
            Assert.That(loadedPrimitive.Index, Is.EqualTo(128));
            Assert.That(loadedPrimitive.Name, Is.EqualTo("Troglodyte"));

            // The sentinel -1 stays if no frame reaches twice the baseline average. For example,
            // an average of 0.016 gives a threshold of 0.032.
            float recordTime = -1;
            foreach (float record in records2)
            {
                if (record >= averageFrameTime * 2)
                {
                    recordTime = record;
                    break;
                }
            }
            
            Assert.That(recordTime, Is.GreaterThan(-1));
            // The spike must also be at least as long as the slowest baseline frame.
            Assert.That(recordTime, Is.GreaterThanOrEqualTo(maxFrameTime1));
            
            ClearTestData(keysBuilderMock, keysToClear.ToArray());
            
            yield return null;
        }

        /// <summary>
        /// Deletes every built key and also the entry named by the built postfix ("TestKeys" with
        /// the mock above).
        /// </summary>
        private void ClearTestData(ISerializationKeyBuilder keyBuilder, string[] keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                var key = keys[i];
                PlayerPrefs.DeleteKey(keyBuilder.BuildKey(key));
            }
            
            PlayerPrefs.DeleteKey(keyBuilder.BuildKey(keyBuilder.GetSerializationPostfix()));
        }
    }
}
