/*
 * Controller for the map panel. It turns a click on the map into a selected, highlighted mark and
 * asks the view to show that mark's info panel. Mark info comes only from a quest manager given
 * through SetQuestManager, and that reference is dropped on every scene unload. Sort buttons show
 * or hide groups of icon types through a fixed table. Closing the panel resets both the icon sort
 * and the selection.
 */
using UnityEngine;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.LoadScene;

namespace Brarorix.Top.Global.Map
{
	[Singleton, PostResolveDependency(typeof(ILoadSceneManager))]
	public class MapUIController : BaseUIController, IMapUIController, IPostResolved
	{
		/// <summary>
		/// Maps each sort button to the map icon types it toggles. AllQuests and MainQuest both
		/// toggle StartQuestPoint. A sort type missing from this table makes the dictionary indexer
		/// throw KeyNotFoundException.
		/// </summary>
		static readonly Dictionary<IconSortButtonType, MapIconType[]> SortTypeToIconsType = new Dictionary<IconSortButtonType, MapIconType[]>()
		{
			{
				IconSortButtonType.AllQuests,
				new MapIconType[]
				{
					MapIconType.StartQuestPoint
				}
			},
			{
				IconSortButtonType.MainQuest,
				new MapIconType[]
				{
					MapIconType.StartQuestPoint
				}
			},
			{
				IconSortButtonType.BoughtProperty,
				new MapIconType[]
				{
					MapIconType.MyProperty
				}
			},
			{
				IconSortButtonType.NotBoughtProperty,
				new MapIconType[]
				{
					MapIconType.NotBoughtProperty
				}
			},
			{
				IconSortButtonType.AllMap,
				new MapIconType[]
				{
					MapIconType.PlayerHome, 
					MapIconType.TankPlace, 
					MapIconType.HelicopterPlace
				}
			}
		};

		[Inject] IMapView mapView;
		[Inject] ICanvasManager canvasManager;
		[Inject] IMapManager mapManager;
		[Inject] ILoadSceneManager loadSceneManager;

		IQuestManager localQuestManager;
		/// <summary>
		/// ID of the highlighted mark, where -1 means nothing is selected.
		/// </summary>
		int selectMarkID;

		public void PostResolved()
		{
			loadSceneManager.AddListener<UnloadSceneEvent>(arg =>
			{
				// The quest manager belongs to the scene being unloaded, so the reference is
				// dropped. Until SetQuestManager is called again, clicks on marks find no info.
				localQuestManager = null;
			}, EventContextType.Global);
		}

		public override void OnClose()
		{
			base.OnClose();
			ResetSort();
			ResetSelectedMark();
		}

		public void OnMapClicked(Vector2 viewPortPosition)
		{
			// A click that hits the mark that is already selected goes to the else branch. That
			// click closes the panel and clears the selection, so a second click on a mark
			// deselects it.
			if (mapManager.GetPressedMark(viewPortPosition, out var iconType, out var currentMarkID) && currentMarkID != selectMarkID)
			{
				IBaseMapInfo info = null;
				mapManager.SetHighlitedMarkID(currentMarkID);
				selectMarkID = currentMarkID;
				if (localQuestManager != null)
				{
					info = localQuestManager.GetQuestMapInfo(currentMarkID);
				}

				// A null info covers two cases: there is no quest manager, or the quest manager
				// has no map info for this mark.
				if (info != null)
				{
					mapView.ShowInfoPanel(info);
				}
				else
				{
					mapView.CloseInfoPanel();
					Debug.LogError($"Logic for interact with icon type '{iconType}' not found, but this type in allowedToClick array.");
				}
			}
			else
			{
				mapView.CloseInfoPanel();
				ResetSelectedMark();
			}
		}

		public void ShowIconsBySortType(IconSortButtonType sortType)
		{
			mapManager.ShowIcons(SortTypeToIconsType[sortType]);
		}

		public void HideIconsBySortType(IconSortButtonType sortType)
		{
			mapManager.HideIcons(SortTypeToIconsType[sortType]);
		}

		public void ResetSort()
		{
			mapManager.ResetHidedIcons();
		}

		public void StartMissionClicked()
		{
			if (localQuestManager != null)
			{
				// The ID is copied first. If opening the scene view closes this panel, OnClose
				// calls ResetSelectedMark and sets selectMarkID to -1 before the quest starts.
				var copySelectedMarkID = selectMarkID;
				canvasManager.OpenSceneView();
				localQuestManager.StartQuestFromMap(copySelectedMarkID);
			}
		}

		public void BuyPropertyClicked()
		{
		}

		public void CollectPropertyClicked()
		{
		}

		public void WatchAdsClicked()
		{
		}

		public void ResetSelectedMark()
		{
			// -1 clears both the local selection and the highlight in the map manager.
			selectMarkID = -1;
			mapManager.SetHighlitedMarkID(-1);
		}

		public void SetQuestManager(IQuestManager manager)
		{
			localQuestManager = manager;
		}
	}
}
