/*
 * Component that sets the input manager's standalone flag; while it is on, InputCaller components
 * that keep the default DisableInStandaloneInputs stop sending values. It also declares a
 * last-value dictionary keyed by every InputType, a list of four axis types, a static instance
 * slot, a Sensivity value and a key string.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using UnityEngine;
using Input = UnityEngine.Input;

namespace Brarorix.Top.Common.Input
{
    public class StandaloneInputsManager : MonoBehaviour, IPostResolved
    {
        public float Sensivity;
        private const string Key = "UseStandaloneInputs";

        private readonly Dictionary<InputType, float> lastValues = new Dictionary<InputType, float>();

        private static StandaloneInputsManager instance;

        [Inject] private IInputManager inputManager;

        private static readonly List<InputType> AxisInputs = new List<InputType>
        {
            InputType.Horizontal, InputType.Vertical, InputType.HorizontalScrollMap, InputType.VerticalScrollMap
        };

        public void PostResolved()
        {
        }

        public void ChangeUseStandaloneInputsStatus(bool status)
        {
            // Only forwards the flag; nothing is stored on this component.
            inputManager.SetStandaloneInputsStatus(status);
        }

        private void FillDictionary()
        {
            foreach (InputType type in System.Enum.GetValues(typeof(InputType)))
            {
                // Dictionary.Add throws on a key already present, so FillDictionary can run only
                // once per instance.
                lastValues.Add(type, 0);
            }
        }
    }
}
