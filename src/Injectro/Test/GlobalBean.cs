/*
 * Component whose injected IGlobalBean2 field is the interface GlobalBean2 implements, while
 * GlobalBean2 injects IGlobalBean back, so the two refer to each other.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class GlobalBean : MonoBehaviour, IGlobalBean
    {
        [Inject] public IGlobalBean2 globalBean2;

        public string DoWork()
        {
            return "GlobalBean.DoWork";
        }
    }
}
