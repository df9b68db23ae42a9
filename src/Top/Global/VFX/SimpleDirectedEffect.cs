/*
 * Effect asset placed at a point and facing a direction. Play and Emit both require directed
 * parameters and throw on any other type. Each then fetches or creates the instance, moves and
 * orients it, hands off to the controller and stamps the start time. The two differ only in which
 * controller method they call.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    [CreateAssetMenu(menuName = "Visual Effects/Hit")]
    public class SimpleDirectedEffect : BaseVFX {
        public override void PlayEffect(VFXParameters incParameters) {
            if (!(incParameters is SimpleDirectedVFXParameters))
                throw new WrongVFXParametersException(GetType());
            SimpleDirectedVFXParameters parameters = incParameters as SimpleDirectedVFXParameters;

            GetInstanceInfo(incParameters);
            
            // The pose is set before Play so the effect starts at the new spot, and a reused
            // instance simply jumps there.
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.gameObject.transform.forward = parameters.Direction;
            InstanceInfo.RendererController.Play(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        public override void EmitEffect(VFXParameters incParameters) {
            if (!(incParameters is SimpleDirectedVFXParameters))
                throw new WrongVFXParametersException(GetType());
            SimpleDirectedVFXParameters parameters = incParameters as SimpleDirectedVFXParameters;

            GetInstanceInfo(incParameters);
            
            InstanceInfo.RendererController.gameObject.transform.position = parameters.Position;
            InstanceInfo.RendererController.gameObject.transform.forward = parameters.Direction;
            InstanceInfo.RendererController.Emit(incParameters);
            InstanceInfo.StartTime = Time.time;
        }
    }
}
