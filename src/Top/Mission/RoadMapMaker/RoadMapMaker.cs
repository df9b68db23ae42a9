/*
 * Converts between a road-point scene component and RoadPoint data: CreateRoadPoint snapshots the
 * component's transform and settings, and SetupFromRoadPoint writes them back. Links are not
 * carried across in either direction, since the created LinkedPointIndexes starts empty and
 * SetupFromRoadPoint resets LinkedPoint.
 */
using System.Collections.Generic;
using Brarorix.Top.Mission.RoadSystem;
using UnityEngine;

namespace Brarorix.Top.Mission.RoadMapMaker
{
	[ExecuteInEditMode]
	public class RoadMapMaker : MonoBehaviour
	{
	}

	public class SeparatorAttribute : PropertyAttribute
	{
		public readonly string Title;

		/// <summary>
		/// The parameterless form gives an empty Title.
		/// </summary>
		public SeparatorAttribute()
		{
			Title = "";
		}

		public SeparatorAttribute(string title)
		{
			Title = title;
		}
	}

	public class UnityRoadPoint : MonoBehaviour
	{
		public bool Spawner = true;
		public float SpeedLimit = 10f;
		public float ReachRadius = 1f;
		public bool Parking = true, IsGuard = false;

		[SelectiveString(new string[] {"NPC"})]
		public List<string> NPCsTypes = new List<string>();

		[HideInInspector] public bool IsVehical = false;

		public List<UnityRoadPoint> LinkedPoint = new List<UnityRoadPoint>();

		internal void CreateRoadPoint(out RoadPoint roadPoint)
		{
			// NPCsTypes is copied into a new list, so later edits to the component do not change
			// the returned data.
			roadPoint = new RoadPoint
			{
				Point = transform.position,
				Rotation = transform.rotation,
				Spawner = Spawner,
				SpeedLimit = SpeedLimit,
				ReachRadius = ReachRadius,
				Parking = Parking,
				IsGuard = IsGuard,
				NPCsTypes = new List<string>(NPCsTypes),
				LinkedPointIndexes = new List<int>(),
			};
		}

		internal void SetupFromRoadPoint(RoadPoint roadPoint)
		{
			// A null roadPoint leaves the component unchanged.
			if (roadPoint != null)
			{
				transform.position = roadPoint.Point;
				transform.rotation = roadPoint.Rotation;
				Spawner = roadPoint.Spawner;
				SpeedLimit = roadPoint.SpeedLimit;
				Parking = roadPoint.Parking;
				IsGuard = roadPoint.IsGuard;
				// Clearing and then using AddRange replaces the types while keeping the same list
				// instance.
				NPCsTypes.Clear();
				NPCsTypes.AddRange(roadPoint.NPCsTypes);
				LinkedPoint = new List<UnityRoadPoint>();
			}
		}
	}
}
