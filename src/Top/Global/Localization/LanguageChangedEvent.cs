/*
 * Event type that LocalizationManager raises after switching languages; adds no members.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Localization
{
    public class LanguageChangedEvent : BaseEvent
    {
    }
}
