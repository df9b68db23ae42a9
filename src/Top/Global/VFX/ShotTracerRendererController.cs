/*
 * Emits one tracer particle and sets its lifetime so it covers the requested length at the start
 * speed multiplier. Any other parameter type throws.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class ShotTracerRendererController : BaseVFXRendererController {
        [SerializeField]
        private ParticleSystem ParticleSystem;

        public override void Emit(VFXParameters p) {
            if (!(p is ShotTracerVFXParameters))
                throw new WrongVFXParametersException(GetType());

            ShotTracerVFXParameters incParameters = p as ShotTracerVFXParameters;

            ParticleSystem.MainModule main = ParticleSystem.main;
            // Example: a length of 60 with a multiplier of 120 gives a lifetime of 0.5 seconds.
            main.startLifetime = incParameters.length / main.startSpeedMultiplier;

            ParticleSystem.Emit(1);
        }
    }
}
