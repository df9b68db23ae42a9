/*
 * Concrete prototype behind IProtoOne and AbstractPrototypeBean in the tests; it injects an
 * IHierarchyBean and a PrototypeBean2, and counts how often it is returned to the context.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class PrototypeBean : AbstractPrototypeBean , IProtoOne, IPreReturned
    {
        [Inject] public IHierarchyBean HierarchyBean;
        /// <summary>
        /// The inactive-bean test expects this field to be set.
        /// </summary>
        [Inject] public PrototypeBean2 beanOnInactiveGameObject;

        /// <summary>
        /// Increased by one on each PreReturned call, so it counts the returns of this instance.
        /// </summary>
        public int PreReturnedInvokeCount = 0;

        public override string DoWork()
        {
            return "PrototypeBean.DoWork";
        }

        public void PreReturned()
        {
            PreReturnedInvokeCount += 1;
        }
    }
}
