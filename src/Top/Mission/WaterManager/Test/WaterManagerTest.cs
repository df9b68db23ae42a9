/*
 * Loads a dedicated test scene, registers the renderer bounds of one scene object as the only
 * water area, and checks five marker objects against it. Each marker is asserted twice: whether it
 * lies inside the water box, and which depth band it falls in. Together the markers run from fully
 * outside, through inside-but-above-surface, to walking, swimming and underwater.
 */
using System.Collections;
using UnityEngine;
using NUnit.Framework;
using UnityEngine.TestTools;
using Brarorix.Injectro.Test.Integration;

namespace Brarorix.Top.Mission.WaterManager.Test
{
    public class WaterManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "WaterManagerTestScene";

        [UnityTest]
        public IEnumerator InWaterTest()
        {
            yield return LoadScene();

            var obj0 = GameObject.Find("TestObj0");
            var obj1 = GameObject.Find("TestObj1");
            var obj2 = GameObject.Find("TestObj2");
            var obj3 = GameObject.Find("TestObj3");
            var obj4 = GameObject.Find("TestObj4");
            var waterEmulator = GameObject.Find("WaterEmulator");
            // The manager only knows areas passed to AddBounds, so without the next line every
            // marker would read as outside water.
            var waterManager = context.GetBean<IWaterManager>();
            waterManager.AddBounds(waterEmulator.GetComponent<Renderer>().bounds);

            Assert.That(waterManager.IsInWater(obj0.transform.position), Is.EqualTo(false), "Object0 in water");
            Assert.That(waterManager.GetWaterInteractionType(obj0.transform.position), Is.EqualTo(WaterInteractionType.None), "Object0");

            Assert.That(waterManager.IsInWater(obj1.transform.position), Is.EqualTo(true), "Object1 not in water");
            // Inside the box yet None means this marker sits above the top minus walkOffset.
            Assert.That(waterManager.GetWaterInteractionType(obj1.transform.position), Is.EqualTo(WaterInteractionType.None), "Object1");

            Assert.That(waterManager.IsInWater(obj2.transform.position), Is.EqualTo(true), "Object2 not in water");
            Assert.That(waterManager.GetWaterInteractionType(obj2.transform.position), Is.EqualTo(WaterInteractionType.Walking), "Object2");

            Assert.That(waterManager.IsInWater(obj3.transform.position), Is.EqualTo(true), "Object3 not in water");
            Assert.That(waterManager.GetWaterInteractionType(obj3.transform.position), Is.EqualTo(WaterInteractionType.Swiming), "Object3");

            Assert.That(waterManager.IsInWater(obj4.transform.position), Is.EqualTo(true), "Object4 not in water");
            // Underwater means at or below the top minus underwaterOffset.
            Assert.That(waterManager.GetWaterInteractionType(obj4.transform.position), Is.EqualTo(WaterInteractionType.Underwater), "Object4");
        }
    }
}
