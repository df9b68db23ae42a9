/*
 * Immutable pairing, fixed at construction, of a vehicle seat position with the transport NPC
 * presenter seated there.
 */
using Brarorix.Top.Mission.Vehicle.Car.Helpers;

namespace Brarorix.Top.Mission.NPC
{
    public class SitNPC
    {
        public SitPosition SitPosition { get; }
        public TransportNPCPresenter TransportNpcPresenter { get; }

        public SitNPC(SitPosition sitPosition, TransportNPCPresenter transportNpcPresenter)
        {
            SitPosition = sitPosition;
            TransportNpcPresenter = transportNpcPresenter;
        }
    }
}
