/*
 * Remote config contract: each RemoteConfigParameterName is read as a long, double, string or
 * bool, and the manager is the event controller for OnLoadRemoteConfigEvent.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.RemoteConfig
{
    public interface IRemoteConfigManager : IBean, IEventController<OnLoadRemoteConfigEvent, OnLoadRemoteConfigEventParametrs>
    {
        long   GetLongValue(RemoteConfigParameterName parameterName);
        double GetDoubleValue(RemoteConfigParameterName parameterName);
        string GetStringValue(RemoteConfigParameterName parameterName);
        bool   GetBoolValue(RemoteConfigParameterName parameterName);
    }
    
}
