/*
 * Empty police event types built on BaseEvent; none carries data, so only their class
 * distinguishes them.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Police
{
    public class PoliceEvent: BaseEvent { }

    public  class PoliceStarsChangeEvent:PoliceEvent { }

    public class PolicePlayerInSearchRadiusEvent : PoliceEvent { }
     
}
