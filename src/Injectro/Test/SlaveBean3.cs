/*
 * Third ISlaveBean type that tests create from prefabs only; its injections match SlaveBean2.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class SlaveBean3 : MonoBehaviour, ISlaveBean
    {
        [Inject] private IProtoOne[] prototypeBean;
        [Inject] private ITestBean testBeanOne;

        public string DoWork()
        {
            return "SlaveBean3.DoWork";
        }
    }
}
