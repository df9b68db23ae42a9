/*
 * Bean with a single switch that turns the underwater effect on or off.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.WaterManager
{
	public interface IUnderwaterVisualEffect : IBean
	{
		void ToggleUnderwaterEffect(bool status);
	}
}
