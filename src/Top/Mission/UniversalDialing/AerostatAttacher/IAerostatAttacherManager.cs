using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UI.HUD;
using Brarorix.Top.Mission.Vehicle.Aerostat.AerostatPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.CarPlayerActor;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.AerostatAttacher
{
    /// <summary>
    /// Attaches an aerostat to the target at a point given in world space.
    /// </summary>
    public interface IAerostatAttacherManager : IDialableManager, IBean, ICheckID
	{
		void AttachAerostat(int targetID, Vector3 worldAttachPoint);
	}
}
