/*
 * Holds reward sprites set from the inspector for popups to read through the singleton; it has no
 * logic of its own.
 */
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>The reward pictures that popups share.</summary>
	public class UIGlobalInfo : SingletonMono<UIGlobalInfo>
	{
		public Sprite[] ForeverBoosterRewardSprites;
		public Sprite[] NormalBoosterRewardSprites;
		public Sprite GoldRewardSprite;
		public Sprite DiamondRewardSprite;
	}
}
