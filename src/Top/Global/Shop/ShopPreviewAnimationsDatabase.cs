/*
 * ScriptableObject database asset holding ShopPreviewAnimationInfo entries, created from the
 * Databases menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Global.Shop
{
	[CreateAssetMenu(fileName = "ShopPreviewAnimationsDatabase", menuName = "Databases/ShopPreviewAnimations", order = 0)]
	public class ShopPreviewAnimationsDatabase : Database<ShopPreviewAnimationInfo>
	{
		
	}
}
