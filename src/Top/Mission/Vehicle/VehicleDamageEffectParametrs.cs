/*
 * Maps a vehicle's lost-health fraction through a curve to one of the named damage effects.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
	[CreateAssetMenu(fileName = "NewVehicleDamageParametrs", menuName = "Vehicle/DamageParametrs", order = 0)]
	public class VehicleDamageEffectParametrs : ScriptableObject
	{
		public AnimationCurve DamageProcentToEffectCurve;

		[SelectiveString("VisualEffect")]
		public string[] EffectType;

		public string GetEffectForHP(float currentHP, float maxHP)
		{
			// Lost fraction: 25 of 100 HP gives 0.75; the curve value is truncated to an index
			// that must lie inside EffectType.
			var hpProcent = 1f - (currentHP / maxHP) ;
			var index = (int) System.Math.Truncate(DamageProcentToEffectCurve.Evaluate(hpProcent));
			
			return EffectType[index];
		}
	}
}
