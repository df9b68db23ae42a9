/*
 * Each frame, while RaiseInputs is on and an input manager is assigned, raises a constant
 * horizontal input of 0.12, giving the FPS checks steady simulated input.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using UnityEngine;

namespace Brarorix.Top.Common.FPSTest
{
    public class TestInputRaiser : MonoBehaviour
    {
        public IInputManager inputManager;

        public bool RaiseInputs { get; set; }
        
        private void Update()
        {
            if (inputManager != null && RaiseInputs)
            {
                inputManager.RaiseInputEvent(InputType.Horizontal, 0.12f);
            }
        }
    }
}
