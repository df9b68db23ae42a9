/*
 * Carries the origin, direction and length of one tracer shot. The type-only constructor sets the
 * identifier to 0, so tracers built that way share one instance key unless the effect
 * instantiates. The short Set changes only the shot data, while the long one also replaces type
 * and identifier.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class ShotTracerVFXParameters : VFXParameters {
        public Vector3 position;
        public Vector3 direction;
        public float length;

        public ShotTracerVFXParameters() : base() {
        }

        public ShotTracerVFXParameters(string type) : base(type, 0) {
        }

        public void Set(Vector3 position,  Vector3 direction, float length) {
            this.position = position;
            this.direction = direction;
            this.length = length;
        }

        public void Set(string type, int identificator, Vector3 position, Vector3 direction, float length) {
            EffectType = type;
            InstanceIdentificator = identificator;
            this.position = position;
            this.direction = direction;
            this.length = length;
        }
    }
}
