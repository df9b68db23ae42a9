/*
 * Plays a visual effect pinned to a UI rect. Both entry points throw WrongVFXParametersException
 * for any parameters that are not BaseUIVFXParameters. CreateVFXInstance builds the instance
 * through the base class, then parents its renderer under TargetRect and moves it to
 * WorldPosition. PlayEffect gets the instance info first, since the lines after it read
 * InstanceInfo. It then repositions the renderer, starts it and stamps StartTime with Time.time.
 */
using UnityEngine;

namespace Brarorix.Top.Global.VFX
{
    [CreateAssetMenu(menuName = "Visual Effects/Base UI effect")]
    public class BaseUIVFX : BaseVFX
    {
        public override void PlayEffect(VFXParameters incParameters)
        {
            if (!(incParameters is BaseUIVFXParameters))
                throw new WrongVFXParametersException(this.GetType());

            var _params = incParameters as BaseUIVFXParameters;

            GetInstanceInfo(incParameters);

            InstanceInfo.RendererController.gameObject.transform.position = _params.WorldPosition;
            InstanceInfo.RendererController.Play(incParameters);
            InstanceInfo.StartTime = Time.time;
        }

        protected override VFXInstanceInfo CreateVFXInstance(VFXParameters incParameters)
        {
            if (!(incParameters is BaseUIVFXParameters))
                throw new WrongVFXParametersException(this.GetType());

            var _params = incParameters as BaseUIVFXParameters;
            var vfxInstanceInfo = base.CreateVFXInstance(incParameters);

            vfxInstanceInfo.RendererController.gameObject.transform.parent = _params.TargetRect;
            vfxInstanceInfo.RendererController.gameObject.transform.position = _params.WorldPosition;

            return vfxInstanceInfo;
        }
    }
}
