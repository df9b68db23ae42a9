/*
 * Component that injects IGlobalBean2 and returns a fixed DoWork string.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class SingletonBean : MonoBehaviour, ISingletonBean
    {
        [Inject] public IGlobalBean2 globalBean2;

        public string DoWork()
        {
            return "SingletonBean.DoWork";
        }
    }
}
