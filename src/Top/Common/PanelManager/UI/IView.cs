/*
 * Views open, close and take focus, expose their controller and GameObject, and declare one of
 * three ViewType kinds: Content, Toolbar or PopUp.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Common.PanelManager.UI
{
    public enum ViewType
    {
        Content = 0,
        Toolbar = 1,
        PopUp = 2
    }

    public interface IView : IBean
    {
        void Open();
        void Close();

        void OnFocus();
        void OnFocusLost();

        IUIController GetCurrentController();
        GameObject GetGameObject();
        ViewType GetViewType();

        bool IsOverlapFocus();
    }
}
