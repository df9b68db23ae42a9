/*
 * Main menu view contract: it toggles a sale image, dresses a preview model from a ClothesInfo
 * list, and plays an AnimationClip on that model under a ShopPreviewAnimationType.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Shop;
using UnityEngine;

namespace Brarorix.Top.Global.MainUIPanel
{
    public interface IMainUIView : IView, IBean
    {
        void ActivateSaleImage(bool state);
        void DressPreviewModel(List<ClothesInfo> clothesInfos);
        void AnimatePreviewModel(AnimationClip clip, ShopPreviewAnimationType animationType);
    }
}
