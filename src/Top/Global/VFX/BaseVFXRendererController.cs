/*
 * Base component for pooled effect prefabs. Emit, Play and Stop do nothing unless a subclass
 * overrides them.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX {
    public abstract class BaseVFXRendererController : MonoBehaviour {
        public virtual void Emit(VFXParameters p) {}

        public virtual void Play(VFXParameters p) {}

        public virtual void Stop() {}
    }
}
