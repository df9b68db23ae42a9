/*
 * Component that injects both the IGlobalBean and the ISingletonBean interfaces, so one bean
 * depends on both kinds, and returns a fixed DoWork string.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class PrototypeBean3 : MonoBehaviour, IPrototypeBean3
    {
        [Inject] public IGlobalBean globalBean;
        [Inject] public ISingletonBean singletonBean;

        public string DoWork()
        {
            return "PrototypeBean3.DoWork";
        }
    }
}
