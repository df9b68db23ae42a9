/*
 * Attaches each newly created instance to the parent in the parameters and zeroes its local
 * position and rotation, so it moves with that parent. Only creation is overridden, so a reused
 * instance keeps the parent it got when it was made. The parameter type check also runs only when
 * a new instance is needed.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [CreateAssetMenu(menuName = "Visual Effects/Parented effect")]
    public class SimpleParentedEffect : BaseVFX {
        protected override VFXInstanceInfo CreateVFXInstance(VFXParameters incParameters) {
            if (!(incParameters is ParentedVFXParameters))
                throw new WrongVFXParametersException(GetType());
            ParentedVFXParameters incParams = incParameters as ParentedVFXParameters;
            
            VFXInstanceInfo ret = base.CreateVFXInstance(incParameters);
            ret.RendererController.gameObject.transform.parent = incParams.Parent;
            ret.RendererController.gameObject.transform.localPosition = Vector3.zero;
            ret.RendererController.gameObject.transform.localRotation = Quaternion.identity;
            return ret;
        }
    }
}
