using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Common.PanelManager
{
    /// <summary>
    /// Keeps the open views: one content view at a time, pop-ups stacked over it and toolbars
    /// beside them. The top pop-up that overlaps the focus holds it, else the content view; a
    /// toolbar holds its own beside it.
    /// </summary>
    [Singleton]
    public class PanelManager : MonoBehaviour, IPanelManager
    {
        private readonly List<IView> openedPopUps = new List<IView>();
        private readonly List<IView> openedToolbars = new List<IView>();
        private readonly HashSet<IUIHider> uiHiders = new HashSet<IUIHider>();

        private IView currentContent;
        private IView focusedView;

        private bool IsUIHidden => uiHiders.Count > 0;

        /// <summary>
        /// Opening a content view closes the current one; a pop-up goes on top of the stack. The
        /// view's object is shown unless the UI is hidden.
        /// </summary>
        public void OpenPanel(IView view)
        {
            if (view == null)
            {
                return;
            }

            switch (view.GetViewType())
            {
                case ViewType.Content:
                    OpenContent(view);
                    break;
                case ViewType.PopUp:
                    openedPopUps.Remove(view);
                    openedPopUps.Add(view);
                    break;
                case ViewType.Toolbar:
                    if (!openedToolbars.Contains(view))
                    {
                        // A toolbar holds its own focus while it is open (the HUD's minimap rests on it).
                        openedToolbars.Add(view);
                        view.OnFocus();
                    }
                    break;
            }

            SetViewActive(view, !IsUIHidden);
            RefreshFocus();
        }

        /// <summary>
        /// The path names where the view is opened from; it does not change how it is opened.
        /// </summary>
        public void OpenPanel(IView view, string path)
        {
            OpenPanel(view);
        }

        /// <summary>
        /// Forgets the view and moves the focus to the pop-up below it, else to the content view.
        /// A view that is not open is ignored, so the call made by the view's own Close while this
        /// manager closes it does nothing twice.
        /// </summary>
        public void ClosePanel(IView view)
        {
            if (view == null)
            {
                return;
            }

            bool wasOpened;
            if (view == currentContent)
            {
                currentContent = null;
                wasOpened = true;
            }
            else if (openedToolbars.Remove(view))
            {
                view.OnFocusLost();
                wasOpened = false;
            }
            else
            {
                wasOpened = openedPopUps.Remove(view);
            }

            if (wasOpened)
            {
                RefreshFocus();
            }
        }

        public IView GetCurrentOpenedContentView()
        {
            return currentContent;
        }

        public bool IsHaveOpenedPopup()
        {
            return openedPopUps.Count > 0;
        }

        /// <summary>
        /// Hides the open views while at least one hider holds the UI hidden.
        /// </summary>
        public void HideUI(IUIHider hider)
        {
            if (hider == null)
            {
                return;
            }

            bool wasHidden = IsUIHidden;
            uiHiders.Add(hider);

            if (!wasHidden)
            {
                SetOpenedViewsActive(false);
            }
        }

        /// <summary>
        /// Shows the open views again once the last hider lets go.
        /// </summary>
        public void UnhideUI(IUIHider hider)
        {
            if (hider == null || !uiHiders.Remove(hider))
            {
                return;
            }

            if (!IsUIHidden)
            {
                SetOpenedViewsActive(true);
            }
        }

        /// <summary>
        /// The previous content view is forgotten before its Close runs, so its call back to
        /// ClosePanel is ignored. If that Close opens another content view (DialogView reopens the
        /// one it covered), that one is closed too, so the new view ends as the only content.
        /// </summary>
        private void OpenContent(IView view)
        {
            while (currentContent != null && currentContent != view)
            {
                IView previousContent = currentContent;
                currentContent = null;

                if (focusedView == previousContent)
                {
                    focusedView = null;
                    previousContent.OnFocusLost();
                }

                previousContent.Close();
            }

            currentContent = view;
        }

        /// <summary>
        /// The top pop-up that overlaps the focus, else the content view, holds the focus; the
        /// view that held it before loses it first.
        /// </summary>
        private void RefreshFocus()
        {
            IView target = null;

            for (int i = openedPopUps.Count - 1; i >= 0; i--)
            {
                if (openedPopUps[i].IsOverlapFocus())
                {
                    target = openedPopUps[i];
                    break;
                }
            }

            if (target == null && currentContent != null && currentContent.IsOverlapFocus())
            {
                target = currentContent;
            }

            if (target == focusedView)
            {
                return;
            }

            IView previousFocused = focusedView;
            focusedView = target;

            previousFocused?.OnFocusLost();
            target?.OnFocus();
        }

        private void SetOpenedViewsActive(bool isActive)
        {
            if (currentContent != null)
            {
                SetViewActive(currentContent, isActive);
            }

            foreach (IView popUp in openedPopUps)
            {
                SetViewActive(popUp, isActive);
            }

            foreach (IView toolbar in openedToolbars)
            {
                SetViewActive(toolbar, isActive);
            }
        }

        private static void SetViewActive(IView view, bool isActive)
        {
            GameObject viewObject = view.GetGameObject();
            if (viewObject != null)
            {
                viewObject.SetActive(isActive);
            }
        }
    }
}
