/*
 * Second ISlaveBean type with the same private injections as SlaveBean but without the context
 * field.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class SlaveBean2 : MonoBehaviour, ISlaveBean
    {
        [Inject] private IProtoOne[] prototypeBean;
        [Inject] private ITestBean testBeanOne;

        public string DoWork()
        {
            return "SlaveBean2.DoWork";
        }
    }
}
