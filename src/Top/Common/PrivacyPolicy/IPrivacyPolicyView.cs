using System;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Common.PrivacyPolicy
{
    /// <summary>
    /// Privacy-policy pop-up; the callback runs once the policy is accepted.
    /// </summary>
    public interface IPrivacyPolicyView : IView
    {
        void Open(Action onAcceptCallback);
    }
}
