/*
 * Dialable manager that attaches an aerostat to a target id at a world-space point.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.UniversalDialing.AerostatAttacher
{
    public interface IAerostatAttacherManager : IDialableManager, IBean, ICheckID
	{
		void AttachAerostat(int targetID, Vector3 worldAttachPoint);
	}
}
