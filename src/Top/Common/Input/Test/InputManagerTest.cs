/*
 * Play-mode tests that load a scene and take the IInputManager from the injection context. They
 * check that an unsubscribed handler is never called, and that out-of-range raises reach a
 * subscriber clamped to ±1.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using NUnit.Framework;

using UnityEngine.TestTools;

namespace Brarorix.Top.Common.Input.Test
{
    public class InputManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "InputManagerTestScene";

        [UnityTest]
        public IEnumerator Invoke_InputManager_Unsubscribe()
        {
            yield return LoadScene();

            IInputManager inputManager = context.GetBean<IInputManager>();

            float result = 0;
            System.Action<float> horizontalInput = value => result = value;
            inputManager.SubscribeToInputEvent(InputType.Horizontal, horizontalInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Horizontal, horizontalInput);
            // Raising 3 would reach any subscriber as 1, so result staying 0 shows the handler was
            // removed.
            inputManager.RaiseInputEvent(InputType.Horizontal, 3);

            Assert.That(result, Is.EqualTo(0));
            yield return null;
        }

        [UnityTest]
        public IEnumerator Invoke_InputManager_Raise()
        {
            yield return LoadScene();

            IInputManager inputManager = context.GetBean<IInputManager>();

            float horizontal = 0;
            System.Action<float> horizontalInput = value => horizontal = value;
            inputManager.SubscribeToInputEvent(InputType.Horizontal, horizontalInput);
            // 3 is clamped to 1, and 1 differs from the initial last value of 0, so the subscriber
            // is called.
            inputManager.RaiseInputEvent(InputType.Horizontal, 3);

            Assert.That(horizontal, Is.EqualTo(1));

            // -3 clamps to -1, which differs from the last value of 1, so this raise is not
            // suppressed either.
            inputManager.RaiseInputEvent(InputType.Horizontal, -3);

            Assert.That(horizontal, Is.EqualTo(-1));
            yield return null;
        }
    }
}
