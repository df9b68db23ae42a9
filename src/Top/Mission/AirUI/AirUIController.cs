/*
 * Singleton UI controller given an injected air view, adding nothing to its base.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.AirUI
{
    [Singleton]
    public class AirUIController : BaseUIController, IAirUIController
    {
        [Inject] private IAirView view;
    }
}
