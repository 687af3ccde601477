/*
 * Holds the player's saved currencies, total play time and permanent booster flags in one
 * serializable record, reached through a singleton. RegisterSaveData hands the object to
 * SaveGameManager under the key "gamedata", and SetData must fill mData before any accessor runs,
 * since they all read it. Spending checks the balance first and refuses without changing anything;
 * each successful change to gold, diamonds or play time raises its event so listeners can refresh.
 */
using UnityEngine;
using System;
using AFramework;

namespace DunkMaster
{
	public class GameData : Singleton<GameData>, ISaveData
	{
		[Serializable]
		public class GameDataSave
		{
			public int SAVE_VERSION = 1;
			public BigInteger SoftCurrency = 0;
			public BigInteger HardCurrency = 0;
			public BigInteger ArtifactCurrency = 0;
			public double TotalPlayTime = 0;
			/// <summary>
			/// One flag per booster type, indexed by the enum value; NUM sizes the array to three
			/// entries.
			/// </summary>
			public bool[] ForeverBooster = new bool[(int)ForeverBoosterType.NUM];
		}

		public enum ForeverBoosterType {
			x2BossTime,
			x2EnemyReward,
			x2Score,
			/// <summary>
			/// NUM is a count, not a booster; it sizes the ForeverBooster array.
			/// </summary>
			NUM
		}

		public static int sBuyMoneyPrice = 50;
		public static int sBuyBoosterChestPrice = 10;
		public static int sBuyForeverBoosterPrice = 1000;

		GameDataSave mData;


		public Action EventOnPlaytimeUpdated;
		public Action EventOnDiamondChange;
		public Action EventOnGoldChange;
		public Action EventOnArtifactCurrencyChange;

		public object GetData()
		{
			// Gets data from managers to serialize
			return mData;
		}

		public void RegisterSaveData()
		{
			// Tell the SaveGameManager to manage this object
			Singleton<SaveGameManager>.instance.RegisterMandatoryData( "gamedata", this );
		}

		/// <summary>
		/// Null or empty input gives fresh defaults; otherwise JsonUtility rebuilds the whole
		/// record from the JSON.
		/// </summary>
		public void SetData( string data )
		{
			// Resets data if data is empty
			if( string.IsNullOrEmpty( data ) )
				mData = new GameDataSave();
			else
				mData = JsonUtility.FromJson<GameDataSave> ( data );
		}
			
		/// <summary>
		/// Prestige clears only gold; diamonds, artifact currency, play time and boosters are kept.
		/// </summary>
		public void DoPrestige()
		{
			mData.SoftCurrency = 0;
			if (EventOnGoldChange != null)
				EventOnGoldChange ();
		}

		public double TotalPlaytime
		{
			get { return mData.TotalPlayTime; }
			set { 
				mData.TotalPlayTime = value; 
				if (EventOnPlaytimeUpdated != null)
					EventOnPlaytimeUpdated ();
			}
		}

		public void ClaimReward( Reward reward )
		{
		}

		public BigInteger GetCurrentDiamond()
		{
			return mData.HardCurrency;
		}

		public void AddDiamond( int diamond )
		{
			mData.HardCurrency += diamond;
			if (EventOnDiamondChange != null)
				EventOnDiamondChange ();
		}

		public bool UseDiamond ( int diamond ) 
		{
			// Example: with 30 diamonds, UseDiamond(50) returns false and leaves both the balance
			// and listeners untouched.
			if(mData.HardCurrency < diamond)
				return false;

			mData.HardCurrency -= diamond;

			if (EventOnDiamondChange != null)
				EventOnDiamondChange ();


			return true;
		}

		public BigInteger GetCurrentGold()
		{
			return mData.SoftCurrency;
		}

		public void AddGold( BigInteger gold )
		{
			// Achievement progress is credited before the balance changes.
			Singleton<AchievementManager>.instance.AchievementAdd (AchievementIndex.CollectMoney, gold);
			
			mData.SoftCurrency += gold;
			if (EventOnGoldChange != null)
				EventOnGoldChange ();
		}

		public bool UseGold ( BigInteger gold ) 
		{
			if(mData.SoftCurrency < gold)
				return false;

			mData.SoftCurrency -= gold;
			if (EventOnGoldChange != null)
				EventOnGoldChange ();
			
			return true;
		}

		public void BuyForeverBooster ( ForeverBoosterType _type )
		{
			// Only sets the flag; no price is charged here and no event is raised.
			mData.ForeverBooster [(int)_type] = true;
		}

		public bool IsBoughtForeverBooster ( ForeverBoosterType _type )
		{
			return mData.ForeverBooster [(int)_type];
		}
	}
}
