/*
 * Purchase panel controller contract: it opens on an IAPViewTab, takes purchase clicks by product
 * id and ad clicks by tab, and reports ad rewards as ints.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.IAP
{
    public interface IIAPUIController : IUIController, IBean, IPostResolved
    {
        void OpenPanelEvent();
        void OnOpen(IAPViewTab viewTab);
        void IAPClicked(string id);
        void AdsClicked(IAPViewTab viewTab);
        
        int GetMoneyForAds();
        int GetGemsForAds();
    }
}
