using UnityEngine;

namespace Brarorix.Top.Mission.District
{
	public class DistrictPoint : MonoBehaviour
	{
		/// <summary>
		/// Marks the district type at this object's position.
		/// </summary>
		public DistrictType Type;
	}
}
