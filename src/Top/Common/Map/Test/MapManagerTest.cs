/*
 * Play-mode tests for the map manager, all currently ignored. Each test mocks the pool and
 * scene-load managers, loads a test scene, then fires the captured scene-load callback with the
 * scene's container. The tests count SpriteRenderers in the scene, which MapManagerTestStuff
 * creates as one player icon plus one red dot per target. They check creation, removal after
 * targets are dropped, and sprite changes for far-away targets, then release render textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Top.Common.Map.Test
{
    public class MapManagerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Filled lazily by the TestStuff getter.
        /// </summary>
        private MapManagerTestStuff testStuff;

        /// <summary>
        /// Captured by the mock AddListener in CreateMocks. CreateMocks must run before LoadScene,
        /// or the registration is missed and this stays null.
        /// </summary>
        private Action<SceneEventParametrs> sceneLoadAction;

        protected override string SceneName => "MapManagerTestScene";

        public MapManagerTestStuff TestStuff
        {
            get
            {
                if (testStuff == null)
                {
                    // Only finds the object once the scene is loaded; the result is cached
                    // afterwards.
                    testStuff = FindObjectOfType<MapManagerTestStuff>();
                }
                return testStuff;
            }
        }

        [UnityTest]
        [Ignore("Rendertexture release error")]
        public IEnumerator Create_And_Show_Map()
        {
            CreateMocks();

            yield return LoadScene();
            // Stands in for the real scene-load event, with the test scene's container as the
            // payload.
            sceneLoadAction.Invoke(new SceneEventParametrs {SceneContainer = TestStuff.SceneContainer});

            // Expects a mesh in the scene and a texture assigned to the RawImage once the map is
            // shown.
            Assert.That(FindObjectOfType<MeshRenderer>(), Is.Not.Null);
            Assert.That(FindObjectOfType<RawImage>().texture, Is.Not.Null);

            ReleaseRenderTexture();
        }

        [UnityTest]
        [Ignore("Rendertexture release error")]
        public IEnumerator Create_And_Remove_Marks()
        {
            CreateMocks();

            yield return LoadScene();
            sceneLoadAction.Invoke(new SceneEventParametrs {SceneContainer = TestStuff.SceneContainer});
            // The wait lets FixedUpdate in MapManagerTestStuff place the icons.
            yield return new WaitForSeconds(0.2f);

            SpriteRenderer[] spriteRenderers = FindObjectsOfType<SpriteRenderer>();

            // The scene is expected to hold 7 sprite renderers after setup.
            Assert.That(spriteRenderers.Length, Is.EqualTo(7));

            yield return new WaitForEndOfFrame();

            for (int i = 0; i < TestStuff.Targets.Count; i++)
            {
                Transform target = TestStuff.Targets[i];
                bool iconFound = false;

                for (int j = 0; j < spriteRenderers.Length; j++)
                {
                    SpriteRenderer spriteRenderer = spriteRenderers[j];

                    // Only x and z are compared, so height differences are ignored; each target
                    // needs a sprite within 0.5 units on both axes.
                    float deltaX = Math.Abs(target.transform.position.x - spriteRenderer.transform.position.x);
                    float deltaZ = Math.Abs(target.transform.position.z - spriteRenderer.transform.position.z);

                    if (deltaX < 0.5f && deltaZ < 0.5f)
                    {
                        iconFound = true;
                        break;
                    }
                }
                Assert.That(iconFound, Is.EqualTo(true));
            }
            // Removing the first two targets stops MapManagerTestStuff from updating their icons.
            // The test expects two fewer renderers, 7 down to 5, and the mocked ReturnToPool
            // destroys each returned icon.
            TestStuff.Targets.RemoveRange(0, 2);
            yield return new WaitForSeconds(2);

            Assert.That(FindObjectsOfType<SpriteRenderer>().Length, Is.EqualTo(5));

            ReleaseRenderTexture();
        }

        [UnityTest]
        [Ignore("Rendertexture release error")]
        public IEnumerator Change_Icon_To_Arrow()
        {
            CreateMocks();

            yield return LoadScene();
            sceneLoadAction.Invoke(new SceneEventParametrs {SceneContainer = TestStuff.SceneContainer});
            yield return new WaitForSeconds(0.2f);

            SpriteRenderer[] renderers = FindObjectsOfType<SpriteRenderer>();
            int count = 0;
            // The first renderer's sprite is the reference; 6 renderers are expected to share it.
            Sprite sprite = renderers[0].sprite;

            for (int i = 0; i < renderers.Length; i++)
            {
                SpriteRenderer spriteRenderer = renderers[i];
                if (sprite == spriteRenderer.sprite)
                {
                    count++;
                }
            }
            Assert.That(count, Is.EqualTo(6));

            for (int i = 0; i < 2; i++)
            {
                // Moves two targets to x = 1000; the test expects their two icons to switch to a
                // different sprite, leaving 4 on the reference sprite.
                TestStuff.Targets[i].transform.position = new Vector3(1000, 0, 0);
            }
            yield return new WaitForSeconds(0.2f);

            count = 0;
            // Reuses the array found before the move, so only sprite changes on those same
            // renderers are counted.
            for (int i = 0; i < renderers.Length; i++)
            {
                SpriteRenderer spriteRenderer = renderers[i];
                if (sprite == spriteRenderer.sprite)
                {
                    count++;
                }
            }
            Assert.That(count, Is.EqualTo(4));
            ReleaseRenderTexture();
        }

        private void ReleaseRenderTexture()
        {
            // Releases each camera's target texture and destroys that camera's object, so the next
            // test starts without leftover render textures.
            Camera[] cameras = FindObjectsOfType<Camera>();
            foreach (Camera camera in cameras)
            {
                if (camera.targetTexture != null)
                {
                    camera.targetTexture.Release();
                    camera.targetTexture = null;
                    Destroy(camera.gameObject);
                }
            }
        }
        private void CreateMocks()
        {
            IPoolManager mockPoolManager = TestUtils.Mock<IPoolManager>();
            // The pool mock returns a fresh copy of the icon passed in; the next call makes
            // ReturnToPool destroy the icon it is given.
            mockPoolManager.GetFromPool<MapIcon>(Arg.Any<MapIcon>())
                .Returns(info => Instantiate(((MapIcon) info[0]).gameObject).GetComponent<MapIcon>());
            mockPoolManager.When(manager => manager.ReturnToPool(Arg.Any<MapIcon>()))
                .Do(info => Destroy(((MapIcon) info[0]).gameObject));
            ILoadSceneManager mockLoadSceneManager = TestUtils.Mock<ILoadSceneManager>();
            // Saves the callback the map manager registers for LoadSceneEvent into
            // sceneLoadAction.
            mockLoadSceneManager.When(
                    manager => manager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info => sceneLoadAction = (Action<SceneEventParametrs>) info[0]);
        }
    }
}
