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
                if (type != LogType.Log && type != LogType.Warning) errors.Add(text);
            };
            Application.logMessageReceived += listener;
            int exitCode;
            try
            {
                exitCode = Player.Program.Main(new[] { "1" });
            }
            finally
            {
                Application.logMessageReceived -= listener;
            }

            CollectionAssert.IsEmpty(errors);
            Assert.AreEqual(0, exitCode);
            Assert.AreEqual(Player.Scenes.FirstScene, SceneContext.Instance.gameObject.scene.name);
            Assert.AreSame(GlobalContext.Instance, SceneContext.Instance.GetBean<GlobalContext>());
        }
    }
}
