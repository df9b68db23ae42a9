/*
 * Loads the example scene, whose one inactive object carries PoolManager and SectorManager, and
 * expects exactly ten objects named with the "Enemy " prefix, all in the sector manager's scene.
 */
using System.Collections;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Example;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Injectro
{
    public class ExampleTests : SceneTest
    {
        [UnityTest]
        public IEnumerator The_sector_manager_takes_its_objects_from_the_pool_manager()
        {
            yield return Load(InjectroTestScenes.Example);

            var sectorManager = SceneContext.Instance.GetBean<ISectorManager>();
            var enemies = Object.FindObjectsOfType<GameObject>().Where(g => g.name.StartsWith("Enemy ")).ToList();
            Assert.AreEqual(10, enemies.Count);
            Assert.IsTrue(enemies.All(e => e.scene == ((MonoBehaviour)sectorManager).gameObject.scene));
        }
    }
}
