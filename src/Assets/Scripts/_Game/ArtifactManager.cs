using System;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Prestige trades the run (gold, upgrades, level) for artifact points; points upgrade artifacts,
	/// each raising one ArtifactBonusType's multiplier.</summary>
	public class ArtifactManager : Singleton<ArtifactManager>, ISaveData
	{
		public enum ArtifactBonusType
		{
			xTapDamage,
			xUpgradeReduce,
			xCritDamage,
			xIdleDamage,
			xEnemyGold,
			xBoosterTime,
			xChestReward,
		}

		/// <summary>The level from which a prestige pays artifact points.</summary>
		public const int PrestigeLevel = 10;

		[Serializable]
		public class ArtifactSaveData
		{
			public int SAVE_VERSION = 1;
			public int ArtifactPoint;
			public int[] ArtifactLevel = new int[0];
		}

		ArtifactSaveData mData;

		public ArtifactConfig ArtifactConfig;

		public Action EventOnPrestige;
		public Action EventOnArtifactUpdated;

		public object GetData()
		{
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("artifact", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new ArtifactSaveData();
			else
				mData = JsonUtility.FromJson<ArtifactSaveData>(data);
		}

		public void Init()
		{
			ArtifactConfig = Resources.Load<ArtifactConfig>("Config/ArtifactConfig");
			if (mData.ArtifactLevel.Length < ArtifactConfig.Record.Count)
				Array.Resize(ref mData.ArtifactLevel, ArtifactConfig.Record.Count);

			SingletonUI<MainMenu>.instance.ArtifactTab.InitUI();
			SingletonMono<MainCharacter>.instance.InitArtifactSkin();

			SingletonMono<LevelManager>.instance.EventLevelUp += TryUnlockArtifactTutorial;
			SingletonMono<LevelManager>.instance.EventOnDirectionChange += TryUnlockArtifactTutorial; // at the next enemy, outside other tutorials' events
		}

		/// <summary>Starts the UnlockArtifact tutorial once prestige is first possible.</summary>
		void TryUnlockArtifactTutorial()
		{
			if (GetPrestigeBonusArtifact() > 0)
				SingletonMono<TutorialManager>.instance.TriggerTutorial((int)Tutorial.EType.UnlockArtifact);
		}

		public int GetArtifactPoint()
		{
			return mData.ArtifactPoint;
		}

		/// <summary>The artifact points a prestige pays now: one at PrestigeLevel, one more each 5 levels.</summary>
		public int GetPrestigeBonusArtifact()
		{
			int level = SingletonMono<LevelManager>.instance.GetLevel();
			return level < PrestigeLevel ? 0 : level / 5 - 1;
		}

		public void DoPrestige()
		{
			int bonus = GetPrestigeBonusArtifact();
			if (bonus <= 0)
				return;

			mData.ArtifactPoint += bonus;
			Singleton<GameData>.instance.DoPrestige();
			if (EventOnPrestige != null)
				EventOnPrestige();
			if (EventOnArtifactUpdated != null)
				EventOnArtifactUpdated();
		}

		public int GetArtifactLevel(int index)
		{
			return mData.ArtifactLevel[index];
		}

		/// <summary>The first artifact is open; each next one opens when the one before has a level.</summary>
		public bool IsArtifactUnlocked(int index)
		{
			return index == 0 || GetArtifactLevel(index - 1) > 0;
		}

		public float GetArtifactBonus(int index)
		{
			return 1f + ArtifactConfig.Record[index].BonusMultiplier * GetArtifactLevel(index);
		}

		public float GetTotalMultiplier(ArtifactBonusType type)
		{
			var record = ArtifactConfig == null ? null : ArtifactConfig.Record.Find(x => x.Index == (int)type);
			return record == null ? 1f : GetArtifactBonus(record.Index);
		}

		public bool Upgrade(int index, int price)
		{
			var record = ArtifactConfig.Record[index];
			if (!IsArtifactUnlocked(index) || GetArtifactLevel(index) >= record.PriceList.Count || mData.ArtifactPoint < price)
				return false;

			mData.ArtifactPoint -= price;
			mData.ArtifactLevel[index]++;
			SingletonMono<MainCharacter>.instance.UpdateArtifactSkin(index, GetArtifactLevel(index));
			if (EventOnArtifactUpdated != null)
				EventOnArtifactUpdated();
			return true;
		}
	}
}
