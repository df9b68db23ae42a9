/*
 * Extends the base property info panel to show the asking price of a PropertyBuyMapInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
	[Serializable]
	public class PropertyBuyMapInfoPanel : BasePropertyMapInfoPanel
	{
		[SerializeField] Text priceText;

		public override void RepaintPanel(IBaseMapInfo mapInfo)
		{
			base.RepaintPanel(mapInfo);
			// The cast throws for any other info type. MapView only sends PropertyBuyMapInfo to
			// this panel.
			var propertyMapInfo = (PropertyBuyMapInfo)mapInfo;
			priceText.text = propertyMapInfo.Price.ToString();
		}
	}
}
