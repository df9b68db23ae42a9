/*
 * Radio contract: it toggles the radio, steps stations using a next flag, and fills the caller's
 * Image and Text through ref.
 */
using Brarorix.Injectro.Core;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Sound.Radio
{
    public interface IRadioManager : IBean
    {
        void SetActiveRadio(bool status);
        void SwitchStation(bool nextStation);
        void FillContentForRadioView(ref Image radioIcon, ref Text radioName);
    }
}
