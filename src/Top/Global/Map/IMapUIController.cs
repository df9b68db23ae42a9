/*
 * Map UI controller contract. It takes map clicks as a viewport-space Vector2, shows, hides or
 * resets icon filters by IconSortButtonType, receives button presses for missions, property and
 * ads, and is given an IQuestManager through a setter.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Mission.QuestManager;

namespace Brarorix.Top.Global.Map
{
    public interface IMapUIController : IUIController, IBean, IPostResolved
    {
        void OnMapClicked(Vector2 viewPortPosition);
        void ShowIconsBySortType(IconSortButtonType sortType);
        void HideIconsBySortType(IconSortButtonType sortType);
        void ResetSort();
        void StartMissionClicked();
        void BuyPropertyClicked();
        void CollectPropertyClicked();
        void WatchAdsClicked();
        void ResetSelectedMark();
        void SetQuestManager(IQuestManager manager);
    }
}
