/*
 * Tracks whether the player stands in one of the current location's danger areas. On each Location
 * scene load it replaces its set with the areas of the first DangerAreaHelper found. A
 * SlowUpdateProc driven from FixedUpdate checks one area per run in round-robin order. While the
 * player is inside an area, the battlefield manager gets a danger source at the player's position
 * and that area becomes active, so GetActiveDangerAreaFraction reports its owner.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Player;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Fraction;

namespace Brarorix.Top.Mission.DangerArea
{
	[Singleton]
	[PostResolveDependency(typeof(ILoadSceneManager), typeof(IRuntimeGeneratorID))]
	public class DangerAreaManager : MonoBehaviour, IDangerAreaManager, IPostResolved
	{
		private const float SlowUpdatePeriod = 0.5f;
		private const int BattlefieldRadius = 15;

		[Inject] private ILoadSceneManager loadSceneManager;
		[Inject] private IBattlefieldManager battlefieldManager;
		[Inject] private IPlayerManager playerManager;

		private readonly List<DangerArea> currentAreas = new List<DangerArea>();
		private SlowUpdateProc slowUpdateProc;
		private int currentCheckAreaIndex = 0;

		/// <summary>
		/// -1 means no active area, which GetActiveDangerAreaFraction maps to Player.
		/// </summary>
		private int activeAreaIndex = -1;

		public void PostResolved()
		{
			loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad, EventContextType.Scene);

			slowUpdateProc = new SlowUpdateProc(ProcessCheckPlacementInArea, SlowUpdatePeriod);
		}

		public FractionType GetActiveDangerAreaFraction()
		{
			if(activeAreaIndex == -1)
				return FractionType.Player;

			return currentAreas[activeAreaIndex].FractionOwner;
		}

		private void FixedUpdate()
		{
			slowUpdateProc.ProceedOnFixedUpdate(-1f);
		}

		private void ProcessCheckPlacementInArea()
		{
			if (currentAreas.Count == 0)
			{
				return;
			}

			// Wraps the cursor, including after a scene load leaves fewer areas than before.
			// Example with 3 areas: checks go 0, 1, 2, 0, and so on, one per run.
			currentCheckAreaIndex %= currentAreas.Count;
			DangerArea dangerArea = currentAreas[currentCheckAreaIndex];

			Vector3 playerPosition = playerManager.GetPlayerPosition();

			// If inside area - player recieve danger on his position time to time
			if (IsPointInBox(playerPosition, dangerArea.Center, dangerArea.Size))
			{
				// With overlapping areas, the last one found containing the player becomes active.
				// The active index is cleared only when that same area is rechecked with the
				// player outside.
				battlefieldManager.RegisterSource(playerManager.GetPlayerID(), BfSourceType.PlayerInDangerArea, playerPosition, BattlefieldRadius);
				activeAreaIndex = currentCheckAreaIndex;
			}
			else if (activeAreaIndex == currentCheckAreaIndex)
				activeAreaIndex = -1;

			currentCheckAreaIndex++;
		}

		private void OnSceneLoad(SceneEventParametrs sceneEvent)
		{
            // Other scene types leave the current areas and active index untouched.
            if (sceneEvent.SceneContainer.SceneType != SceneType.Location)
			{
				return;
			}

			currentAreas.Clear();
			activeAreaIndex = -1;
			DangerAreaHelper dangerAreaHelper = FindObjectOfType<DangerAreaHelper>();

			// Found
			if (dangerAreaHelper != null)
			{
				currentAreas.AddRange(dangerAreaHelper.Areas);
			}
		}

		private bool IsPointInBox(Vector3 point, Vector3 boxCenter, Vector3 boxSize)
		{
			// Bounds are inclusive on all three axes. Example: centre (0,0,0) and size (4,2,4)
			// accept x from -2 to 2 and y from -1 to 1.
			Vector3 min = boxCenter - (boxSize / 2);
			Vector3 max = boxCenter + (boxSize / 2);

			return (point.x >= min.x && point.x <= max.x) &&
					(point.y >= min.y && point.y <= max.y) &&
					(point.z >= min.z && point.z <= max.z);
		}
	}
}
