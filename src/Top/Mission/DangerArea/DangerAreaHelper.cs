/*
 * Scene-side holder of danger areas. ConvertCollidersToAreas turns child box colliders, inactive
 * ones included, into DangerArea entries. OnDrawGizmos draws the entries as cubes when
 * DebugShowAreas is set.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.DangerArea
{
	public class DangerAreaHelper : MonoBehaviour
	{
		private const float MinDiffBetweenAreas = 0.5f;

		public List<DangerArea> Areas;
		public bool DebugShowAreas;
		public Color GizmosColor = Color.red;

		public void ConvertCollidersToAreas()
		{
			BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>(true);

			foreach (BoxCollider boxCollider in colliders)
			{
				// Areas are checked as unrotated boxes, so a rotated collider cannot be
				// represented and is skipped.
				if (boxCollider.transform.rotation != Quaternion.identity)
				{
					Debug.LogErrorFormat(boxCollider, "Collider with name '{0}' has not zero rotation. He will be ignored!", boxCollider.name);
					continue;
				}

				Vector3 center = boxCollider.transform.position + boxCollider.center;

				// Reuse the area that already sits at this place
				int existingIndex = Areas.FindIndex(area => Vector3.Distance(area.Center, center) < MinDiffBetweenAreas);
				bool isNew = existingIndex == -1;

				// DangerArea is a struct, so an existing entry is copied out, resized and written
				// back. A match within 0.5 units keeps its FractionOwner, while a new entry gets
				// Player.
				DangerArea dangerArea = isNew ? new DangerArea(center) : Areas[existingIndex];
				dangerArea.Size = boxCollider.size;

				if (isNew)
				{
					Areas.Add(dangerArea);
				}
				else
				{
					Areas[existingIndex] = dangerArea;
				}
			}
		}

		private void OnDrawGizmos()
		{
			if (!DebugShowAreas)
			{
				return;
			}

			Gizmos.color = GizmosColor;

			foreach (DangerArea area in Areas)
			{
				Gizmos.DrawCube(area.Center, area.Size);
			}
		}
	}
}
