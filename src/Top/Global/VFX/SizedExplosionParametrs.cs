/*
 * Point parameters plus an explosion radius. Set updates both and leaves type and identifier as
 * they were.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class SizedExplosionParametrs : SimplePointVFXParameters {
        public float Radius;

        public void Set(Vector3 position, float radius) {
            Position = position;
            Radius = radius;
        }
    }
}
