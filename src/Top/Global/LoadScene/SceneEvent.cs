/*
 * Shared base for the scene load and unload event types; adds no members.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.LoadScene
{
    public class SceneEvent : BaseEvent
    {
    }
}
