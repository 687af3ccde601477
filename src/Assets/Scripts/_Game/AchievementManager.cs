/*
 * Tracks progress and claimed tiers per AchievementIndex in saved data. SaveGameManager must call
 * SetData before anything else runs, and Init must load the config before claiming works. Every
 * change re-checks whether any tier can be claimed and switches the main menu's notice to match. A
 * claim pays the tier's diamonds through GameData.
 */
using System;
using System.Collections.Generic;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Counts each achievement's points; a tier whose requirement is reached pays its diamonds when claimed.</summary>
	public class AchievementManager : Singleton<AchievementManager>, ISaveData
	{
		[Serializable]
		public class AchievementData
		{
			/// <summary>
			/// -1 means no tier claimed; the next claimable tier is always ClaimedLevel + 1.
			/// </summary>
			public int ClaimedLevel = -1;
			public long CurrentPoint;
			/// <summary>
			/// Progress is CurrentPoint plus this value; counters can use either one.
			/// </summary>
			public BigInteger CurrenBigPoint = 0;
		}

		[Serializable]
		public class AchievementSaveData
		{
			public int SAVE_VERSION = 1;
			public List<AchievementData> Data = new List<AchievementData>();
		}

		AchievementSaveData mData;

		public AchievementConfig AchievementConfig;

		public object GetData()
		{
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("achievement", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new AchievementSaveData();
			else
				mData = JsonUtility.FromJson<AchievementSaveData>(data);
			// Pads older or empty saves so every AchievementIndex has an entry at its own
			// position.
			while (mData.Data.Count < Enum.GetValues(typeof(AchievementIndex)).Length)
				mData.Data.Add(new AchievementData());
		}

		public void Init()
		{
			AchievementConfig = Resources.Load<AchievementConfig>("Config/AchievementConfig");
			UpdateNotice();
		}

		public AchievementData GetAchievementData(AchievementIndex index)
		{
			return mData.Data[(int)index];
		}

		public void AchievementAdd(AchievementIndex index, long amount = 1)
		{
			GetAchievementData(index).CurrentPoint += amount;
			UpdateNotice();
		}

		public void AchievementAdd(AchievementIndex index, BigInteger amount)
		{
			var data = GetAchievementData(index);
			data.CurrenBigPoint += amount;
			UpdateNotice();
		}

		/// <summary>Records a value reached (a level, a tap power): the best one counts.</summary>
		public void AchievementSet(AchievementIndex index, BigInteger value)
		{
			var data = GetAchievementData(index);
			// Only a higher total is stored, moved entirely into the big counter so the sum stays
			// equal to the value.
			if (value > data.CurrentPoint + data.CurrenBigPoint)
			{
				data.CurrentPoint = 0;
				data.CurrenBigPoint = value;
				UpdateNotice();
			}
		}

		public void ClaimReward(AchievementIndex index)
		{
			var record = AchievementConfig.Record.Find(x => x.Index == index);
			if (!CanClaim(record))
				return;

			var data = GetAchievementData(index);
			// Incremented first, so the reward index equals the tier just claimed.
			data.ClaimedLevel++;
			Singleton<GameData>.instance.AddDiamond(record.Reward[data.ClaimedLevel].Amount);
			UpdateNotice();
		}

		bool CanClaim(AchievementRecord record)
		{
			var data = GetAchievementData(record.Index);
			int tier = data.ClaimedLevel + 1;
			// Example: ClaimedLevel 0 with 3 requirements checks tier 1 against Requirement[1];
			// after the last tier nothing is claimable.
			return tier < record.Requirement.Length
				&& data.CurrentPoint + data.CurrenBigPoint >= new BigInteger(record.Requirement[tier]);
		}

		void UpdateNotice()
		{
			// Calls made before Init are counted without touching the notice.
			if (AchievementConfig == null)
				return;
			SingletonUI<MainMenu>.instance.AchievementNotice.SetActive(AchievementConfig.Record.Exists(CanClaim));
		}
	}
}
