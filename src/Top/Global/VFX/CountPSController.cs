/*
 * Drives one particle system. Emit releases a fixed, inspector-set number of particles at once,
 * Play and Stop start and stop normal emission, and the parameters are ignored.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class CountPSController : BaseVFXRendererController {
        [SerializeField]
        private ParticleSystem ParticleSystem;

        [SerializeField]
        private int emitCount;

        public override void Emit(VFXParameters p) {
            ParticleSystem.Emit(emitCount);
        }

        public override void Play(VFXParameters p) {
            ParticleSystem.Play();
        }

        public override void Stop() {
            ParticleSystem.Stop();
        }
    }
}
