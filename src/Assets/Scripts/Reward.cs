using System;

namespace DunkMaster
{
	/// <summary>An amount given as a reward (an achievement tier's diamonds).</summary>
	[Serializable]
	public class Reward
	{
		public int Amount;
	}
}
