/*
 * An asset listing achievement records; each record's Requirement strings and Reward entries pair
 * up by tier index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DunkMaster
{
	[CreateAssetMenu]
	public class AchievementConfig : ScriptableObject
	{
		public List<AchievementRecord> Record;
	}

	/// <summary>An achievement's tiers: Requirement[i] points claim Reward[i].</summary>
	[Serializable]
	public class AchievementRecord
	{
		public AchievementIndex Index;
		public Sprite IconSprite;
		public string Name;
		public string Description;
		public string[] Requirement;
		public Reward[] Reward;
	}
}
