/*
 * Abstract MonoBehaviour base that leaves every IDailyTaskView member abstract, so each concrete
 * daily-task view supplies its own open, close, focus, controller and type behaviour.
 */
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.DailyTasksUIPanel
{
	public abstract class DailyTaskView : MonoBehaviour, IDailyTaskView
	{
		public abstract void Open();

		public abstract void Close();

		public abstract void OnFocus();

		public abstract void OnFocusLost();

		public abstract IUIController GetCurrentController();

		public abstract GameObject GetGameObject();

		public abstract ViewType GetViewType();

		public abstract bool IsOverlapFocus();
	}
}
