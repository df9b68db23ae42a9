using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Tests
{
    /// <summary>
    /// Base of the game's job tests: each starts from fresh preferences (or those a test saved),
    /// loads the first scene as the player does and reaches beans through the contexts.
    /// </summary>
    public abstract class GameTest : SceneTest
    {
        /// <summary>The messages logged since the test began.</summary>
        private static readonly List<string> logged = new List<string>();

        static GameTest()
        {
            Application.logMessageReceived += (text, stack, type) =>
            {
                lock (logged) logged.Add(text);
            };
        }

        /// <summary>What the localisation manager logs for a key that has no translation.</summary>
        protected static readonly string[] Untranslated = { "Not found treanslation" };

        /// <summary>What the sound and effect managers log for a type that has no entry.</summary>
        protected static readonly string[] NoEntry = { "SoundManager: no sound entry", "Effect of type" };

        /// <summary>Starts of log messages that fail any test of the class.</summary>
        protected virtual string[] Unwanted => new string[0];

        [NUnit.Framework.SetUp]
        public void FreshPreferences()
        {
            PlayerPrefs.DeleteAll();
            lock (logged) logged.Clear();
        }

        [NUnit.Framework.TearDown]
        public void NothingUnwantedLogged()
        {
            lock (logged) NUnit.Framework.CollectionAssert.IsEmpty(logged.Where(text => Unwanted.Any(start => text.StartsWith(start, StringComparison.Ordinal))));
        }

        protected static T Bean<T>() where T : IBean
        {
            return GlobalContext.Instance.GetBean<T>();
        }

        /// <summary>The player's start: Menu, whose context loads Global, then a frame for Start.</summary>
        protected static IEnumerator StartGame()
        {
            yield return Load(Player.Scenes.FirstScene);
            yield return null;
        }

        /// <summary>Ends the run as the player does on quit, then starts again from the first scene.</summary>
        protected IEnumerator Restart()
        {
            EngineStandIn.EndApplication();
            DestroyEverything();
            yield return StartGame();
        }

        protected static IEnumerator Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                yield return null;
            }
        }

        protected static IEnumerator Seconds(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        protected static IEnumerator Until(Func<bool> condition, int maxFrames = 2000)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                yield return null;
            }
            NUnit.Framework.Assert.IsTrue(condition(), "condition not reached in " + maxFrames + " frames");
        }
    }
}
