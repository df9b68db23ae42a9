/*
 * Slave component that injects the context, every IProtoOne as an array and one ITestBean; tests
 * create it from a PrototypeBean.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class SlaveBean : MonoBehaviour, ISlaveBean
    {
        /// <summary>
        /// Public, so a test can compare it with the scene's context.
        /// </summary>
        [Inject] public InjectroContext context;
        [Inject] private IProtoOne[] prototypeBean;
        [Inject] private ITestBean testBeanOne;

        public string DoWork()
        {
            return "SlaveBean.DoWork";
        }
    }
}
