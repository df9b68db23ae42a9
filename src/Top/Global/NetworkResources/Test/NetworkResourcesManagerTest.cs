/*
 * Play-mode tests for the network resources manager. Each test loads a test scene, takes the
 * manager from that scene's GlobalContext, and polls the status call every 0.1 seconds until the
 * bundle is downloaded, giving up after about 20 seconds. The tests then check that an object
 * loads from a bundle, that a scene loads from a scene bundle, and that clearing deletes the
 * bundle directory. Two teardowns destroy every root object and unload all asset bundles between
 * tests.
 */
using System;
using System.Collections;
using System.IO;
using Brarorix.Injectro.Core;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.NetworkResources.Test
{
    public class NetworkResourcesManagerTest
    {
        private const string SceneName = "NetworkResourcesManagerTestScene";

        private GlobalContext globalContext;

        /// <summary>
        /// The context is read only after the scene has finished loading, so globalContext belongs
        /// to the newly loaded scene.
        /// </summary>
        public IEnumerator LoadScene(string name)
        {
            yield return SceneManager.LoadSceneAsync(name);

            globalContext = GlobalContext.Instance;
        }

        [UnityTest]
        public IEnumerator Invoke_NetworkResourcesManager_LoadObjectFromBundle()
        {
            yield return LoadScene(SceneName);

            var networkResourcesManager = globalContext.GetBean<INetworkResourcesManager>();

            // The first status call starts the download. The loop then polls with a time counter,
            // and the counter counts only the waits.
            if (!networkResourcesManager.GetContentBundleDownloadedStatus("Test"))
            {
                float time = 0f;
                while (true)
                {
                    if (networkResourcesManager.GetContentBundleDownloadedStatus("Test"))
                        break;

                    yield return new WaitForSeconds(0.1f);
                    time += 0.1f;

                    if (time > 20f)
                        throw new Exception("Time out!");
                }
            }

            // The bundle is on disk at this point, so the call returns the prefab instead of null.
            var TestBundlePrefab = networkResourcesManager.GetObjectFromBundle<GameObject>("Test", "TestPrefab");

            Assert.That(TestBundlePrefab, Is.Not.EqualTo(null));
            UnityEngine.Object.Instantiate(TestBundlePrefab);

            var test = UnityEngine.Object.FindObjectOfType<NetworkResourcesTestChecker>();

            Assert.That(test, Is.Not.EqualTo(null));
            // The prefab must keep its serialized field values after bundling. 10 and "Test" are
            // the values the checker is expected to carry.
            Assert.That(test.TestInt, Is.EqualTo(10));
            Assert.That(test.GetInt(), Is.EqualTo(10));
            Assert.That(test.TestString, Is.EqualTo("Test"));
            Assert.That(test.TestGameObjectLink.name, Is.EqualTo("GameObjectTestLink"));
        }

        [UnityTest]
        public IEnumerator Invoke_NetworkResourcesManager_LoadSceneFromBundle()
        {
            yield return LoadScene(SceneName);

            var networkResourcesManager = globalContext.GetBean<INetworkResourcesManager>();

            if (!networkResourcesManager.GetSceneBundleDownloadedStatus("TestSceneBundle"))
            {
                float time = 0f;
                while (true)
                {
                    if (networkResourcesManager.GetSceneBundleDownloadedStatus("TestSceneBundle"))
                        break;

                    yield return new WaitForSeconds(0.1f);
                    time += 0.1f;

                    if (time > 20f)
                        throw new Exception("Time out!");
                }
            }

            // This load also marks the path, so that loading it below lets the manager's
            // sceneLoaded handler unload the bundles.
            var TestSceneBundlePath = networkResourcesManager.GetSceneFromBundle("TestSceneBundle");

            yield return LoadScene(TestSceneBundlePath);

            var gameObject = GameObject.Find("TestObjectOnScene");
            Assert.That(gameObject, Is.Not.EqualTo(null));

            var testChecks = UnityEngine.Object.FindObjectsOfType<NetworkResourcesTestChecker>();
            // The bundled scene is expected to hold exactly four checker components, and each one
            // is checked for the same serialized values.
            Assert.That(testChecks.Length, Is.EqualTo(4));

            foreach (var testCheck in testChecks)
            {
                Assert.That(testCheck, Is.Not.EqualTo(null));
                Assert.That(testCheck.TestInt, Is.EqualTo(10));
                Assert.That(testCheck.TestString, Is.EqualTo("Test"));
                Assert.That(testCheck.TestGameObjectLink.name, Is.EqualTo("GameObjectTestLink"));
            }
        }

        [UnityTest]
        public IEnumerator Invoke_NetworkResourcesManager_ClearBundles()
        {
            yield return LoadScene(SceneName);

            var networkResourcesManager = globalContext.GetBean<INetworkResourcesManager>();

            if (!networkResourcesManager.GetContentBundleDownloadedStatus("Test"))
            {
                float time = 0f;
                while (true)
                {
                    if (networkResourcesManager.GetContentBundleDownloadedStatus("Test"))
                        break;

                    yield return new WaitForSeconds(0.1f);
                    time += 0.1f;

                    if (time > 20f)
                        throw new Exception("Time out!");
                }
            }

            var directoryPath = Application.persistentDataPath + "/Bundles";

            // A finished download guarantees the directory exists before ClearDownloadedBundles
            // removes it.
            Assert.That(Directory.Exists(directoryPath), Is.EqualTo(true));
            NetworkResourcesManager.ClearDownloadedBundles();
            Assert.That(Directory.Exists(directoryPath), Is.EqualTo(false));
        }

        [TearDown]
        public void DestroyEveryObject()
        {
            int destroyedCount = 0;
            var gameObjects = UnityEngine.Object.FindObjectsOfType<GameObject>();

            foreach (var gameObject in gameObjects)
            {
                // Only roots are destroyed, because their children go with them.
                if (gameObject.transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(gameObject);
                    destroyedCount++;
                }
            }

            Debug.LogFormat("{0} objects destroyed", destroyedCount);
        }

        [TearDown]
        public void UnloadAssetsBudnles()
        {
            // Passing true also unloads assets already loaded from bundles, so no test sees assets
            // left by an earlier one.
            AssetBundle.UnloadAllAssetBundles(true);
        }
    }
}
