/*
 * Scene component holding the district database asset that the manager test reads.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.District.Test
{
	public class DistrictTestStaff : MonoBehaviour
	{
		public DistrictDatabase testDatabase;
	}
}
