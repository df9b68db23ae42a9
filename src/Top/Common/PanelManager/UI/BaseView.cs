using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.PanelManager.UI
{
    /// <summary>
    /// Base of the panel views: Open and Close show or hide the view and pass it to the panel
    /// manager, which moves the focus; the focus reaches the controller and the IFocusHandler
    /// components under the view.
    /// </summary>
    [PostResolveDependency]
    public abstract class BaseView : MonoBehaviour, IView, IPostResolved
    {
        [Inject] private IPanelManager panelManager;

        protected IPanelManager PanelManager => panelManager;

        protected bool IsOpened { get; set; }

        /// <summary>
        /// A view that nothing has opened yet starts hidden.
        /// </summary>
        public virtual void PostResolved()
        {
            if (!IsOpened)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void Open()
        {
            IsOpened = true;
            gameObject.SetActive(true);

            PanelManager.OpenPanel(this);
            GetCurrentController()?.OnOpen();
        }

        public virtual void Close()
        {
            IsOpened = false;

            PanelManager.ClosePanel(this);
            GetCurrentController()?.OnClose();

            gameObject.SetActive(false);
        }

        public virtual void OnFocus()
        {
            GetCurrentController()?.OnFocus();

            foreach (IFocusHandler focusHandler in GetComponentsInChildren<IFocusHandler>(true))
            {
                focusHandler.OnFocus();
            }
        }

        public virtual void OnFocusLost()
        {
            GetCurrentController()?.OnFocusLost();

            foreach (IFocusHandler focusHandler in GetComponentsInChildren<IFocusHandler>(true))
            {
                focusHandler.OnFocusLost();
            }
        }

        public abstract IUIController GetCurrentController();

        public abstract ViewType GetViewType();

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        /// <summary>
        /// Content and pop-up views take the focus; a toolbar sits beside them.
        /// </summary>
        public bool IsOverlapFocus()
        {
            return GetViewType() != ViewType.Toolbar;
        }
    }
}
