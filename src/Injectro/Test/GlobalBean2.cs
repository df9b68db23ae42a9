/*
 * Counterpart of GlobalBean: its private injected IGlobalBean field refers back to the interface
 * GlobalBean implements, which closes a two-way reference.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class GlobalBean2 : MonoBehaviour, IGlobalBean2
    {
        [Inject] private IGlobalBean globalBean;

        public string DoWork()
        {
            return "GlobalBean2.DoWork";
        }
    }
}
