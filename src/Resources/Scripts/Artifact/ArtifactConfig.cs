using System;
using System.Collections.Generic;
using UnityEngine;

namespace DunkMaster
{
	[CreateAssetMenu]
	public class ArtifactConfig : ScriptableObject
	{
		public List<ArtifactRecord> Record;
	}

	/// <summary>Artifact Index raises the multiplier of ArtifactBonusType Index by BonusMultiplier a level.</summary>
	[Serializable]
	public class ArtifactRecord
	{
		public int Index;
		public Sprite IconSprite;
		public string Name;
		public string Description;
		public float BonusMultiplier;
		public List<int> PriceList;
	}
}
