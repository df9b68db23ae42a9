/*
 * Parameters holding only a world position. The type-only constructor sets identifier 1, so such
 * instances share one key per type.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public class SimplePointVFXParameters : VFXParameters {
        public Vector3 Position;

        public SimplePointVFXParameters() : base(){
        }

        public SimplePointVFXParameters(string type) : base(type, 1) {
        }

        public void Set(Vector3 position) {
            Position = position;
        }
    }
}
