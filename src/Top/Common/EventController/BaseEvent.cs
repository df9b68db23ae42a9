/*
 * Empty abstract base type with no members, state or behaviour.
 */
namespace Brarorix.Top.Common.EventController
{
    public abstract class BaseEvent
    { }
}
