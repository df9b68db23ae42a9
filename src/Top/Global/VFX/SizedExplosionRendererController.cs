/*
 * Scales an explosion made of a wave and a fire particle system to the requested radius, then
 * emits or plays the wave system. Parameters of any other type throw.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class SizedExplosionRendererController : BaseVFXRendererController {
        [SerializeField]
        private ParticleSystem WaveParticleSystem;

        [SerializeField]
        private ParticleSystem FireParticleSystem;

        /// <summary>
        /// The radius at which the default values below apply unchanged.
        /// </summary>
        [SerializeField]
        private float radiusForDefaultParams;

        [SerializeField]
        private float defaultWaveStartSize;
        [SerializeField]
        private float defaultFireStartSpeed;
        [SerializeField]
        private float defaultFireConeRadius;

        public override void Emit(VFXParameters p) {
            if (!(p is SizedExplosionParametrs))
                throw new WrongVFXParametersException(GetType());

            SizedExplosionParametrs tp = p as SizedExplosionParametrs;
            ConfigureParticle(tp);

            WaveParticleSystem.Emit(1);
        }

        public override void Play(VFXParameters p) {
            if (!(p is SizedExplosionParametrs))
                throw new WrongVFXParametersException(GetType());

            SizedExplosionParametrs tp = p as SizedExplosionParametrs;
            ConfigureParticle(tp);

            WaveParticleSystem.Play();
        }

        private void ConfigureParticle(SizedExplosionParametrs tp){
            ParticleSystem.MainModule waveMain = WaveParticleSystem.main;
            // Size scales in proportion to radius. Example: with a default of 4 at a reference
            // radius of 2, radius 3 gives 4 + 1 * 2 = 6, and radius 0 gives 0.
            waveMain.startSize = defaultWaveStartSize + (tp.Radius - radiusForDefaultParams) * (defaultWaveStartSize / radiusForDefaultParams);

            ParticleSystem.MainModule fireMain = FireParticleSystem.main;
            // Fire start speed follows the same linear rule, which works out to the default times
            // radius over the reference radius.
            fireMain.startSpeed = defaultFireStartSpeed + (tp.Radius - radiusForDefaultParams) * (defaultFireStartSpeed / radiusForDefaultParams);

            ParticleSystem.ShapeModule fireShape = FireParticleSystem.shape;
            // The cone radius tracks the explosion radius but is capped at the default cone
            // radius.
            fireShape.radius = Mathf.Min(tp.Radius, defaultFireConeRadius);
        }
    }
}
