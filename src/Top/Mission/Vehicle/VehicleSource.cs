/*
 * Stores a back-reference to the vehicle's presenter, set by presenter setup, for code that only
 * holds this component.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    public class VehicleSource : MonoBehaviour
    {
        private IVehiclePresenter mainPresenter;

        public void SetPresenter(IVehiclePresenter presenter)
        {
            mainPresenter = presenter;
        }
        
        public IVehiclePresenter GetPresenter()
        {
            return mainPresenter;
        }
    }
}
