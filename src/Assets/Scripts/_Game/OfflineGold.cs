using System;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>While the game is closed the dog plays on: at start, the gold it earned since the last save.</summary>
	public class OfflineGold : SingletonMono<OfflineGold>, ISaveData
	{
		/// <summary>Shorter absences pay nothing.</summary>
		public const long MinOfflineSeconds = 60;

		[Serializable]
		public class OfflineGoldSaveData
		{
			public int SAVE_VERSION = 1;
			public long LastSaveTime;
			public BigInteger GoldPerSecond = 0;
		}

		OfflineGoldSaveData mData;

		static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		public object GetData()
		{
			// the dog's shots (twice its damage every AttackRate seconds), in enemies of the current level, at their reward
			var level = SingletonMono<LevelManager>.instance.GetCurrentLevelConfig();
			if (level != null)
				mData.GoldPerSecond = SingletonMono<Cat>.instance.GetDamage() * 2 / Cat.AttackRate / level.EnemyHP * level.Reward;
			mData.LastSaveTime = Now;
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("offlinegold", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new OfflineGoldSaveData();
			else
				mData = JsonUtility.FromJson<OfflineGoldSaveData>(data);
		}

		/// <summary>Runs before the dog and the level are set up: it needs only the saved rate and time.</summary>
		public void Init()
		{
			long away = Now - mData.LastSaveTime;
			if (mData.LastSaveTime <= 0 || away < MinOfflineSeconds)
				return;

			BigInteger gold = mData.GoldPerSecond * away;
			if (gold > 0)
				SingletonMono<PopupManager>.instance.Push("PopupOfflineGold", gold);
		}
	}
}
