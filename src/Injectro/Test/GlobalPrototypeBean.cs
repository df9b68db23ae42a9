/*
 * Component that injects the shared IGlobalBean2 and also the InjectroContext itself, so one
 * component holds both a bean and the container.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class GlobalPrototypeBean : MonoBehaviour, IGlobalPrototypeBean
    {
        [Inject] public IGlobalBean2 globalBean2;
        /// <summary>
        /// Typed as InjectroContext, so the value injected here is the container itself and not
        /// another bean.
        /// </summary>
        [Inject] public InjectroContext context;

        public string DoWork()
        {
            return "GlobalPrototypeBean.DoWork";
        }
    }
}
