/*
 * Holds two small value structs: a speed stat for move updates and a three-axis input with one
 * float per axis.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
	public struct UpdateMoveValues
	{
		public float SpeedStat;
	}
	public struct Inputs
	{
		public float XInput;
		public float YInput;
		public float ZInput;
	}
}
