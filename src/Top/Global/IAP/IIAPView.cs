/*
 * Purchase view contract: it opens on an IAPViewTab, shows a list of IAPInfo and displays a
 * boolean ads-ready status.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.IAP
{
    public interface IIAPView : IView, IBean
    {
        void Open(IAPViewTab tab);
        void ShowIAPs(List<IAPInfo> infos);
        void SetAdsStatus(bool isReady);
    }
}
