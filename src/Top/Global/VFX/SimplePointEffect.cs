/*
 * Point effect asset. Play and Emit both require point parameters and throw otherwise. Each
 * fetches or creates the instance, moves it to the given position, calls the matching controller
 * method and records the start time.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [CreateAssetMenu(menuName = "Visual Effects/Point")]
    public class SimplePointEffect : BaseVFX {
        public override void PlayEffect(VFXParameters incParameters) {
            if (!(incParameters is SimplePointVFXParameters))
                throw new WrongVFXParametersException(GetType());
            SimplePointVFXParameters parameters = (SimplePointVFXParameters)incParameters;

            GetInstanceInfo(incParameters);
            
            // Only position is set, so a reused instance keeps whatever rotation it already had.
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.Play(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        public override void EmitEffect(VFXParameters incParameters) {
            if (!(incParameters is SimplePointVFXParameters))
                throw new WrongVFXParametersException(GetType());
            SimplePointVFXParameters parameters = (SimplePointVFXParameters)incParameters;

            GetInstanceInfo(incParameters);
            
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.Emit(incParameters);
            InstanceInfo.StartTime = Time.time;
        }
    }
}
