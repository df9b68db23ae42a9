/*
 * Controller contract that shows a CompleteDialog with an Action for when it finishes, and
 * receives continue and exit clicks.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using System;

namespace Brarorix.Top.Mission.Dialog
{ 
    public interface IDialogUIController : IUIController, IBean
    {
        void ShowDialog(CompleteDialog dialog, Action actionAfterFinish);
        void OnContinueClick();
        void OnExitClick();
    }
}
