/*
 * Position and facing for a directed effect. The type-only constructor uses identifier 0, so such
 * parameters share one instance key per effect type.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class SimpleDirectedVFXParameters : VFXParameters {
        public Vector3 Position;
        public Vector3 Direction;

        public SimpleDirectedVFXParameters() : base() {
        }

        public SimpleDirectedVFXParameters(string type) : base(type, 0) {
        }

        public void Set(Vector3 position, Vector3 direction) {
            Position = position;
            Direction = direction;
        }
    }
}
