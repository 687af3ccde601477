/*
 * An asset listing ball skins and how each one unlocks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DunkMaster
{
	[CreateAssetMenu]
	public class BallSkinConfig : ScriptableObject
	{
		public List<BallSkinData> Record;
	}

	[Serializable]
	public class BallSkinData
	{
		public int Index;
		public string Name;
		public ItemUnlockRequirement RequirementType;
		public string RequitementValue;
		/// <summary>
		/// Being NonSerialized, CheckEvent is never stored in the asset and starts out null.
		/// </summary>
		[NonSerialized]
		public Action CheckEvent;
	}
}
