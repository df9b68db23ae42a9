/*
 * Shows a privacy-policy pop-up only until the player accepts it, keeping the acceptance as a bool
 * in the preference manager under the key "PrivacyPolicyAcceptedKey". Open(Action) reads that
 * flag: if it is already set it runs the callback at once, otherwise it stores the callback and
 * shows the view. Accepting saves the flag, calls EmergencySave, closes the view, runs the stored
 * callback and then opens the scene view. The close button quits the application instead.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Preference;
using UnityEngine;

namespace Brarorix.Top.Common.PrivacyPolicy
{
    public class PrivacyPolicyView : BaseView, IPrivacyPolicyView
    {
        [SerializeField] private string policyLink;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ICanvasManager canvasManager;
        private bool policyAccepted;
        private Action onAcceptAction;
        public void Open(Action onAcceptCallback)
        {
            // The default of false means that on a first run, with nothing saved yet, the pop-up
            // is shown.
            policyAccepted = preferenceManager.LoadValue<bool>("PrivacyPolicyAcceptedKey", false);
            if (!policyAccepted)
            {
                onAcceptAction = onAcceptCallback;
                Open();
            }
            else
            {
                onAcceptCallback.Invoke();
            }
        }
        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.PopUp;
        }

        public void AcceptButtonClicked()
        {
            policyAccepted = true;
            preferenceManager.SaveValue("PrivacyPolicyAcceptedKey", policyAccepted);
            preferenceManager.EmergencySave();
            Close();
            // The null check is needed because onAcceptAction is only set when the view was shown
            // through Open(Action).
            onAcceptAction?.Invoke();
            canvasManager.OpenSceneView();
        }

        public void CloseButtonClicked()
        {
            BrarorixUtils.ApplicationQuit();
        }

        public void ShowPrivatePolicyClicked()
        {
            Application.OpenURL(policyLink);
        }
    }
}
