using Brarorix.Top.Common.EventController;

namespace Brarorix.Concept.Global.Tutorial
{
    /// <summary>
    /// Raised by the tutorial manager when a scenario ends.
    /// </summary>
    public class TutorialScenarioEndEvent : BaseEvent { }

    /// <summary>
    /// Payload of tutorial events; it carries no data.
    /// </summary>
    public struct TutorialEventParametrs
    {
    }
}
