/*
 * Quality settings contract. Configs are addressed by an index below GetConfigsCount, listed by
 * name and chosen with SetConfig. It also reports a far clip plane limit and an analytics id, and
 * is the event controller for QualityManager.QualityChangeEvent.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Performance
{
    public interface IQualityManager : IBean, IPostResolved,
               IEventController<QualityManager.QualityChangeEvent, QualityManager.QualityChangeEventParametrs>
    {
        int GetConfigsCount();
        int GetCurrentConfigIndex();
        List<string> GetAvailableConfigsName();
        void SetConfig(int index);
        float GetMaxFarClipPlane();
        string GetCurrentQualityAnalyticId();
    }
}
