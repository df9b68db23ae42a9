/*
 * Serializable axis-aligned box in world space plus the fraction that owns it; the constructor
 * gives a zero size and the Player fraction.
 */
using System;
using Brarorix.Top.Mission.Fraction;
using UnityEngine;

namespace Brarorix.Top.Mission.DangerArea
{
	[Serializable]
	public struct DangerArea
	{
		public Vector3 Center;
		public Vector3 Size;
		public FractionType FractionOwner;

		public DangerArea(Vector3 center)
		{
			Center = center;
			Size = Vector3.zero;
			FractionOwner = FractionType.Player;
		}
	}
}
