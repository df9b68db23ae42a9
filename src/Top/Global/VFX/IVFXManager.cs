/*
 * Visual effect contract in which emit, play and stop each take a VFXParameters value.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.VFX
{
    public interface IVFXManager : IBean
    {
        void EmitEffect(VFXParameters incParameters);
        void PlayEffect(VFXParameters incParameters);
        void StopEffect(VFXParameters incParameters);
    }
}
