/*
 * Dialable manager whose TriggerEnter call takes no ids or collider data.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.UniversalDialing.TriggerEnter
{
	public interface ITriggerEnterManager : IDialableManager, IBean, ICheckID
	{
		void TriggerEnter();
	}
}
