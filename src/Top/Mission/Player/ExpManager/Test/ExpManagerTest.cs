/*
 * Integration test that loads a test scene and checks how raw and event-based experience change
 * the level; the expected levels come from that scene's curve and gain table.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.UniversalDialing;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.Player.ExpManager.Test
{
    public class ExpManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "ExpManagerTestScene";
        
        [UnityTest]
        public IEnumerator AddExperienceToLevelTest()
        {
            yield return LoadScene();
            
            var expManager = context.GetBean<IExpManager>();
            Assert.That(expManager.GetCurrentLevel(), Is.EqualTo(1));
            
            expManager.AddExperience(10);
            Assert.That(expManager.GetCurrentLevel(), Is.EqualTo(2));
            
            expManager.AddExperience(ExperienceGainEventType.KillNpc);
            // The KillNpc gain alone is expected to cross two levels.
            Assert.That(expManager.GetCurrentLevel(), Is.EqualTo(4));
            
            expManager.AddExperience(5);
            // A gain too small to cross a level boundary leaves the level unchanged.
            Assert.That(expManager.GetCurrentLevel(), Is.EqualTo(4));
        }
    }
}
