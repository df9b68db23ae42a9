/*
 * Tracer effect asset. It moves the instance to the shot origin, points it along the shot
 * direction, then emits and records the start time. Non-tracer parameters throw.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [CreateAssetMenu(menuName = "Visual Effects/Shot tracer")]
    public class ShotTracerVFX : BaseVFX {
        public override void EmitEffect(VFXParameters incParameters) {
            if (!(incParameters is ShotTracerVFXParameters))
                throw new WrongVFXParametersException(GetType());

            ShotTracerVFXParameters parameters = incParameters as ShotTracerVFXParameters;

            GetInstanceInfo(incParameters);

            // The pose is set before Emit so the particle spawns at the new origin and heading.
            InstanceInfo.RendererController.gameObject.transform.position = parameters.position;
            InstanceInfo.RendererController.gameObject.transform.forward = parameters.direction;

            InstanceInfo.RendererController.Emit(incParameters);
            InstanceInfo.StartTime = Time.time;
        }
    }
}
