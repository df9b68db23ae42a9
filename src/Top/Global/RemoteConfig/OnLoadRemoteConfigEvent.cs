/*
 * An event type with no members of its own, raised by RemoteConfigManager after remote config
 * values are read.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.RemoteConfig
{
    public class OnLoadRemoteConfigEvent: BaseEvent
    {
    }
}
