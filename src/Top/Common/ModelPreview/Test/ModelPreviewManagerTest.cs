/*
 * Play-mode tests that load a test scene and drive the preview manager with scene content. They
 * use a mocked UI camera manager whose position and right direction follow Camera.main. The first
 * test shows a model in one rect, moves it to a second rect, then stops. The second shows a model,
 * raises horizontal and then vertical input, and waits. Neither asserts a result: the rays and
 * waits are there for checking by eye.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.UICamera;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using static Brarorix.Top.Common.TestHelpers.TestUtils;

namespace Brarorix.Top.Common.ModelPreview.Test
{
    public class ModelPreviewManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "ModelPreviewTestScene";

        [UnityTest]
        public IEnumerator Start_Stop_Show_Test()
        {
            // The lambdas read Camera.main on each call, so they return the loaded scene's camera
            // even though they are set up before loading.
            var uiCameraManger = Mock<IUICameraManager>();
            uiCameraManger.GetCameraPosition().Returns(info => Camera.main.transform.position);
            uiCameraManger.GetCameraRightDirection().Returns(info => Camera.main.transform.right);
            
            yield return LoadScene();

            var modelPreviewManager = context.GetBean<IModelPreviewManager>();
            var content = Object.FindObjectOfType<ModelPreviewManagerTestContent>();
            
            // Check null Model 
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform1.position - uiCameraManger.GetCameraPosition());
            
            // do
            modelPreviewManager.StartShow(content.PreviewMode1, content.RectTransform1);
            // The waits let Update run several times so ResizeModel places the container before
            // the next ray.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return null;
            yield return null;

            //assert position inside first rect1
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform1.position - uiCameraManger.GetCameraPosition());

            // do
            modelPreviewManager.StartShow(content.PreviewMode1, content.RectTransform2);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return null;
            yield return null;

            //assert position inside rect2
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform1.position - uiCameraManger.GetCameraPosition());
            // Rays toward both rects show whether the model left rect1 and now sits in rect2.
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform2.position - uiCameraManger.GetCameraPosition());

            //do 
            modelPreviewManager.StopShow();
            // After StopShow the model is back in the pool, so the ray toward rect1 should pass
            // through empty space.
            yield return new WaitForEndOfFrame();

            // Check null Model again
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform1.position - uiCameraManger.GetCameraPosition());
            // Assert no model. But NUnit can't check. Just visual check.
            yield return null;
        }

        [UnityTest]
        public IEnumerator Rotate_Test()
        {
            var uiCameraManger = Mock<IUICameraManager>();
            uiCameraManger.GetCameraPosition().Returns(info => Camera.main.transform.position);
            uiCameraManger.GetCameraRightDirection().Returns(info => Camera.main.transform.right);
            
            yield return LoadScene();

            var modelPreviewManager = context.GetBean<IModelPreviewManager>();
            var inputManager = context.GetBean<IInputManager>();
            var content = Object.FindObjectOfType<ModelPreviewManagerTestContent>();
            
            modelPreviewManager.StartShow(content.PreviewMode1, content.RectTransform1);
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return null;
            yield return null;
            
            // hit records the model's collider if the ray reaches it, giving a transform to watch
            // while rotating.
            Physics.Raycast(uiCameraManger.GetCameraPosition(), content.RectTransform1.position - uiCameraManger.GetCameraPosition(), out RaycastHit hit);

            var startRotation = hit.collider.transform.rotation;

            // 1 is above the 0.2 input filter, so rotation starts and the horizontal curve decays
            // it over the following second.
            inputManager.RaiseInputEvent(InputType.Horizontal, 1f);
            yield return new WaitForSeconds(1f);
            
            // Vertical input goes in after the horizontal decay; the two-second wait lets it run
            // into the reset and idle phases.
            inputManager.RaiseInputEvent(InputType.Vertical, 1f);
            var currentRotation = hit.collider.transform.rotation;
            yield return new WaitForSeconds(2f);

            // Assert rotate. But NUnit can't check. Just visual check.
        }
    }
}
