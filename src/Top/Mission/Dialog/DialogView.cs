/*
 * Dialog panel view that opens only through OpenWithDialog. That method remembers the open content
 * view, opens itself through the panel manager, calls its controller's OnOpen and starts the
 * dialog. Closing reopens the remembered view. The Continue and Exit handlers forward to the
 * controller.
 */
using System;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using Brarorix.Injectro.Core;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Dialog
{
	public class DialogView : BaseView, IDialogView
	{
		private const string ActorTextColor = "#FF9402";
		private const string DialogFormat = "<color={0}>{1}:</color> {2}";

		[Inject] private IDialogUIController dialogUIController;

		[SerializeField] private Image actorImage;
		[SerializeField] private Image actorSpeechImage;
		[SerializeField] private Text dialogText;

		private IView lastOpenedContent;

		public override IUIController GetCurrentController()
		{
			return dialogUIController;
		}

		public override ViewType GetViewType()
		{
			return ViewType.Content;
		}

		public override void Open()
		{
			// Plain Open throws; callers must use OpenWithDialog so the previous content view is
			// recorded for Close.
			throw new Exception("Not allowed to just open DialogView, use OpenWithDialog");
		}

		public void OpenWithDialog(CompleteDialog dialog, Action actionAfterDialog)
		{
			lastOpenedContent = PanelManager.GetCurrentOpenedContentView();

			IsOpened = true;
			
			PanelManager.OpenPanel(this);
			GetCurrentController()?.OnOpen();

			dialogUIController.ShowDialog(dialog, actionAfterDialog);
		}

		public override void Close()
		{
			base.Close();
			
			// Needs the view recorded by OpenWithDialog, and clears it after reopening.
			lastOpenedContent.Open();
			lastOpenedContent = null;
		}

		public void ShowReplica(string actorName, string replicaText)
		{
			// Example: ("Guard", "Hi") yields "<color=#FF9402>Guard:</color> Hi", a rich-text line
			// with the name coloured.
			dialogText.text = string.Format(DialogFormat, ActorTextColor, actorName, replicaText);
		}

		public void TogglePhoneIcon(bool status)
		{
			actorImage.gameObject.SetActive(status);
			actorSpeechImage.gameObject.SetActive(status);
		}

		public void ContinueClick()
		{
			dialogUIController.OnContinueClick();
		}

		public void ExitClick()
		{
			dialogUIController.OnExitClick();
		}
	}
}
