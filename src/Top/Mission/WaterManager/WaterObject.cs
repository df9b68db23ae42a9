/*
 * Serializable pairing of a GameObject with a water object type, top water or underwater.
 */
using System;
using UnityEngine;
#pragma warning disable CS0649

namespace Brarorix.Top.Mission.WaterManager
{
	[Serializable]
	public struct WaterObject
	{
		public WaterObjectType Type;
		public GameObject GameObject;
	}
}
