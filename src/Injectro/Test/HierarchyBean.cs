/*
 * Component that injects an IProtoOne and an ITestBean and is reached through PrototypeBean's
 * HierarchyBean field; a test checks its DoWork string.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class HierarchyBean : MonoBehaviour, IHierarchyBean
    {
        [Inject]
        public IProtoOne ProtoOne;
        [Inject]
        public ITestBean TestBean;

        public string DoWork()
        {
            return "HierarchyBean.DoWork";
        }

    }
}
