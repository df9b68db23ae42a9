using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.DailyTasksUIPanel
{
    /// <summary>
    /// Daily tasks screen. No task data exists, so it lists none; it only opens and closes through
    /// the panel manager the way BaseView does, and it has no controller.
    /// </summary>
    [PostResolveDependency]
    public class DailyTasksView : DailyTaskView, IPostResolved
    {
        [Inject] private IPanelManager panelManager;

        private bool isOpened;

        /// <summary>
        /// A view that nothing has opened yet starts hidden.
        /// </summary>
        public void PostResolved()
        {
            if (!isOpened)
            {
                gameObject.SetActive(false);
            }
        }

        public override void Open()
        {
            isOpened = true;
            gameObject.SetActive(true);

            panelManager.OpenPanel(this);
        }

        public override void Close()
        {
            isOpened = false;

            panelManager.ClosePanel(this);

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Focus goes to the IFocusHandler components under the view.
        /// </summary>
        public override void OnFocus()
        {
            foreach (IFocusHandler focusHandler in GetComponentsInChildren<IFocusHandler>(true))
            {
                focusHandler.OnFocus();
            }
        }

        public override void OnFocusLost()
        {
            foreach (IFocusHandler focusHandler in GetComponentsInChildren<IFocusHandler>(true))
            {
                focusHandler.OnFocusLost();
            }
        }

        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override GameObject GetGameObject()
        {
            return gameObject;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        /// <summary>
        /// A content view takes the focus.
        /// </summary>
        public override bool IsOverlapFocus()
        {
            return true;
        }
    }
}
