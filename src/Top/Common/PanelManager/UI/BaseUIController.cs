using UnityEngine;

namespace Brarorix.Top.Common.PanelManager.UI
{
    /// <summary>
    /// Base of the panel controllers: IsOpened follows OnOpen and OnClose.
    /// </summary>
    public abstract class BaseUIController : MonoBehaviour, IUIController
    {
        protected bool IsOpened { get; set; }

        public virtual void OnOpen()
        {
            IsOpened = true;
        }

        public virtual void OnClose()
        {
            IsOpened = false;
        }

        /// <summary>
        /// Focus hooks for subclasses; the base keeps no focus state.
        /// </summary>
        public virtual void OnFocus()
        {
        }

        public virtual void OnFocusLost()
        {
        }
    }
}
