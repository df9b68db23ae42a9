/*
 * Play-mode tests that load a scene whose FractionManager configuration sets the expected
 * relations. The first test checks lookups from scene data, including that an NPC pair gives the
 * same result in either order. The second test mocks preferences to check loading, accumulating
 * and saving of player relation changes.
 */
using System.Collections;
using NSubstitute;
using NUnit.Framework;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Preference;
using Brarorix.Injectro.Test.Integration;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.Fraction.Test
{
    public class FractionManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "FractionManagerTestScene";

        [UnityTest]
        public IEnumerator Give_Relations()
        {
            yield return LoadScene();

            var fractionManager = context.GetBean<IFractionManager>();

            Assert.That(fractionManager.GetRelation(FractionType.Player, FractionType.Civilian),
                Is.EqualTo(Relation.Friendly));
            Assert.That(fractionManager.GetRelation(FractionType.Civilian, FractionType.Police),
                Is.EqualTo(Relation.Neutral));
            Assert.That(fractionManager.GetRelation(FractionType.Police, FractionType.Gangster),
                Is.EqualTo(Relation.Hostile));
            // Reverses the pair from the previous assertion; the table lookup must match either
            // order.
            Assert.That(fractionManager.GetRelation(FractionType.Gangster, FractionType.Police),
                Is.EqualTo(Relation.Hostile));
        }

        [UnityTest]
        public IEnumerator Load_Save_Change_Player_Relations()
        {
            // The mock is registered before LoadScene so that PostResolved reads the stubbed value
            // while the scene resolves.
            var preferenceManager = TestUtils.Mock<IPreferenceManager>();

            preferenceManager.LoadValue($"{FractionType.Civilian}ChangedPlayerRelation", Arg.Any<float>())
                .Returns(-1);

            yield return LoadScene();

            var fractionManager = context.GetBean<IFractionManager>();

            // The stored -1 pulls the scene's Friendly starting value for Civilian (Friendly in
            // the first test) down into the neutral band.
            Assert.That(fractionManager.GetRelation(FractionType.Player, FractionType.Civilian),
                Is.EqualTo(Relation.Neutral));

            fractionManager.ChangePlayerRelation(FractionType.Civilian, 1);

            // A loaded -1 plus 1 gives the saved 0, which shows that the total is persisted rather
            // than the delta.
            preferenceManager.Received(1).SaveValue($"{FractionType.Civilian}ChangedPlayerRelation", 0f);
            Assert.That(fractionManager.GetRelation(FractionType.Player, FractionType.Civilian),
                Is.EqualTo(Relation.Friendly));
        }
    }
}
