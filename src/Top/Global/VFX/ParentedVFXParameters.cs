/*
 * Parameters for an effect that follows a Transform. The identifier is the parent's instance ID,
 * so each parent gets its own instance unless the effect is singleton.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class ParentedVFXParameters : VFXParameters {
        public Transform Parent;

        public ParentedVFXParameters() : base() {
        }

        public ParentedVFXParameters(string type, Transform parent) : base(type, parent.GetInstanceID()) {
            Parent = parent;
        }

        public void Set(string type, Transform parent) {
            // With a null parent, type, identifier and Parent all stay as they were, and only a
            // warning is logged.
            if (parent == null) {
                Debug.LogWarning("You are trying to set parented effect without any parent.");
                return;
            }

            Set(type, parent.GetInstanceID());
            Parent = parent;
        }
    }
}
