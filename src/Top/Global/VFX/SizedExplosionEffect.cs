/*
 * Explosion asset that needs SizedExplosionParametrs, throwing on anything else. Play and Emit
 * fetch or create the instance, move it to the explosion point and pass the parameters on, leaving
 * radius sizing to the renderer controller, then record the start time.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [CreateAssetMenu(menuName = "Visual Effects/Sized explosion")]
    public class SizedExplosionEffect : BaseVFX {
        public override void EmitEffect(VFXParameters incParameters) {
            if (!(incParameters is SizedExplosionParametrs))
                throw new WrongVFXParametersException(GetType());
            SizedExplosionParametrs parameters = (SizedExplosionParametrs) incParameters;

            GetInstanceInfo(incParameters);
            
            // Only position is set here, so orientation stays as the instance had it.
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.Emit(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        public override void PlayEffect(VFXParameters incParameters) {
            if (!(incParameters is SizedExplosionParametrs))
                throw new WrongVFXParametersException(GetType());
            SizedExplosionParametrs parameters = (SizedExplosionParametrs) incParameters;

            GetInstanceInfo(incParameters);
            
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.Play(incParameters);
            InstanceInfo.StartTime = Time.time;
        }
    }
}
