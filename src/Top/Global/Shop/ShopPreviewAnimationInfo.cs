/*
 * Serializable database record pairing a preview animation name with its clip and playback type.
 */
using Brarorix.Top.Common.Database;
using System;
using UnityEngine;

namespace Brarorix.Top.Global.Shop
{
	[Serializable]
	public class ShopPreviewAnimationInfo : IInfo
	{
		[SelectiveString("ShopPreviewAnim")]
		[SerializeField] private string animationName;
		[SerializeField] private ShopPreviewAnimationType animationType;
		[SerializeField] private AnimationClip animation;

		public AnimationClip AnimationClip => animation;
		public ShopPreviewAnimationType AnimationType => animationType;

		/// <summary>
		/// The animation name is the key that ShopUIController passes to
		/// GetInfo&lt;ShopPreviewAnimationInfo&gt;.
		/// </summary>
		public string GetName()
		{
			return animationName;
		}
	}
}
