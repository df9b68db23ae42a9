/*
 * Base class for on-screen controls that forward values to the injected input manager. Both
 * RaiseInput overloads drop the call when standalone inputs are on and DisableInStandaloneInputs
 * returns true, which is the default here.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public class InputCaller : MonoBehaviour, IBean
    {
        public float Sensitivity;

        [Inject] private IInputManager inputManager;

        protected virtual void RaiseInput(InputType type, float value)
        {
            if (inputManager.GetStandaloneInputsStatus() && DisableInStandaloneInputs())
            {
                return;
            }
            // The float path multiplies by Sensitivity, so with Sensitivity 0 every float sent
            // becomes 0.
            inputManager.RaiseInputEvent(type, value * Sensitivity);
        }

        protected virtual void RaiseInput(InputType type, bool value)
        {
            if (inputManager.GetStandaloneInputsStatus() && DisableInStandaloneInputs())
            {
                return;
            }
            inputManager.RaiseLogicalInputEvent(type, value);
        }

        protected virtual bool DisableInStandaloneInputs()
        {
            return true;
        }
    }
}
