/*
 * View contract that opens a CompleteDialog, shows one speaker name and line at a time, and
 * toggles a phone icon.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using System;

namespace Brarorix.Top.Mission.Dialog
{
    public interface IDialogView : IView, IBean
    {
        /// <summary>
        /// The after-dialog Action defaults to null.
        /// </summary>
        void OpenWithDialog(CompleteDialog dialog, Action actionAfterDialog = null);
        void ShowReplica(string actorName, string replicaText);
        void TogglePhoneIcon(bool status);
    }
}
