/*
 * Drives one particle system. Emit releases exactly one particle, Play and Stop start and stop
 * emission, and the parameters are ignored.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class SimplePSController : BaseVFXRendererController {
        [SerializeField]
        private ParticleSystem ParticleSystem;

        public override void Emit(VFXParameters p) {
            ParticleSystem.Emit(1);
        }

        public override void Play(VFXParameters p) {
            ParticleSystem.Play();
        }

        public override void Stop() {
            ParticleSystem.Stop();
        }
    }
}
