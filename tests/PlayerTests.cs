/*
 * Runs the player's entry point inside a scene test, then checks three things: nothing worse than
 * a warning was logged, the exit code is zero, and at quit the first scene's context still
 * supplied a global context.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using NUnit.Framework;
using UnityEngine;

namespace Brarorix.Tests
{
    public class PlayerTests : SceneTest
    {
        [Test]
        public void The_player_boots_both_contexts_and_runs_frames_without_an_error()
        {
            var errors = new List<string>();
            Application.LogCallback listener = (text, stack, type) =>
            {
                // Only Log and Warning pass, so errors, asserts and exceptions are all collected.
                if (type != LogType.Log && type != LogType.Warning) errors.Add(text);
            };
            // The contexts as the run ends, before its scenes are torn down.
            string sceneAtQuit = null;
            GlobalContext globalAtQuit = null;
            System.Action atQuit = () => (sceneAtQuit, globalAtQuit) = (SceneContext.Instance.gameObject.scene.name, SceneContext.Instance.GetBean<GlobalContext>());
            Application.logMessageReceived += listener;
            Application.quitting += atQuit;
            int exitCode;
            try
            {
                exitCode = Player.Program.Main(new[] { "1" });
            }
            finally
            {
                // Unsubscribing in finally keeps these handlers from reaching later tests even
                // when Main throws.
                Application.logMessageReceived -= listener;
                Application.quitting -= atQuit;
            }

            CollectionAssert.IsEmpty(errors);
            Assert.AreEqual(0, exitCode);
            // If quitting never fired, sceneAtQuit stays null and this fails.
            Assert.AreEqual(Player.Scenes.FirstScene, sceneAtQuit);
            Assert.IsNotNull(globalAtQuit);
        }
    }
}
