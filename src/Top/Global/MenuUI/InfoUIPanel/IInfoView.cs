/*
 * Marker contract for the info view; it adds nothing to IView, and InfoView implements it.
 */
using UnityEngine;

using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.MenuUI.InfoUIPanel
{ 
    public interface IInfoView : IView 
    {
    }
}
