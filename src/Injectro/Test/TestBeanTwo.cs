/*
 * Bean that injects its own interface ITestBeanTwo and holds a prefab reference in
 * PrefabWithSlaveBean3; the duplicate-prefab test creates a SlaveBean3 from that prefab.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    [PostResolveDependency()]
    public class TestBeanTwo : MonoBehaviour, ITestBeanTwo
    {
        /// <summary>
        /// A public GameObject field; its value is not set in code, and the test reads it to get
        /// the second SlaveBean3 prefab.
        /// </summary>
        public GameObject PrefabWithSlaveBean3;

        [Inject] public ITestBeanTwo attrBeanInject;

        public string DoWorkForTwo()
        {
            return "DoWorkForTwo";
        }
    }
}
