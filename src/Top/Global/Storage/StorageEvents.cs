/*
 * Declares empty event types: a storage base event and one subclass.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Storage
{
    public class StorageEvent : BaseEvent
    {
    }
    
    public class StorageChangeCountEvent : StorageEvent
    {
    }
}
