/*
 * Runs a one-reward-per-day sequence. Init loads the reward list from Resources and numbers each
 * entry. CheckReward opens the daily popup when the UTC day of year differs from the last claim,
 * and ClaimReward grants the current entry and advances. Progress is saved as a count of claimed
 * days plus the day of the last claim.
 */
using System; 
using AFramework;
using DunkMaster;
using UnityEngine;

public class DailyRewardManager : Singleton<DailyRewardManager>, ISaveData
{
    /// <summary>
    /// ClaimReward casts values 0 to 3 straight to ActionBoosterType, so their order must match
    /// those booster values.
    /// </summary>
    public enum DailyRewardType
    {
        Booster_AutoTap,
        Booster_SkillDunk,
        Booster_MoneyRain,
        Booster_DoubleDamage,
        BallSkin,
        Gold,
        Diamond,
    }

    

    public class DailyRewardSaveData
    {
        public int SAVE_VERSION = 1;
        public int ClaimedDay;
        /// <summary>
        /// -1 marks a save with no recorded claim day.
        /// </summary>
        public int LastClaimDay = -1;

    }

    private DailyRewardSaveData mData;

    public DailyRewardConfig Config;

    public object GetData()
    {
        return mData;
    }

    public void RegisterSaveData()
    {
        SaveGameManager.instance.RegisterMandatoryData("dailyreward", this);
    }

    public void SetData(string data)
    {
        if (string.IsNullOrEmpty(data))
            mData = new DailyRewardSaveData();
        else
            mData = JsonUtility.FromJson<DailyRewardSaveData>(data);
        // A fresh save stamps today, so the first popup appears on a later UTC day rather than at
        // first launch.
        if (mData.LastClaimDay == -1)
            mData.LastClaimDay = DateTime.UtcNow.DayOfYear;
    }

    public void Init()
    {
        Config = Resources.Load<DailyRewardConfig>("Config/DailyRewardConfig");
        for(int i = 0; i < Config.Record.Count; i++)
        {
            Config.Record[i].DayIndex = i;
        }
    }

    public void CheckReward()
    {
        // Stops once every configured day is claimed; ClaimReward uses ClaimedDay as the index
        // into Config.Record.
        if(mData.ClaimedDay >= Config.Record.Count)
            return;
        if(DateTime.UtcNow.DayOfYear != mData.LastClaimDay)
        {
            SingletonMono<PopupManager>.instance.Push("PopupDailyReward", mData.ClaimedDay);
        }
    }

    public void ClaimReward()
    {
        var record = Config.Record[mData.ClaimedDay];
        switch (record.Reward)
        {
            case DailyRewardType.Booster_AutoTap:
            case DailyRewardType.Booster_SkillDunk:
            case DailyRewardType.Booster_MoneyRain:
            case DailyRewardType.Booster_DoubleDamage:
                SingletonMono<BoosterManager>.instance.BuyBooster((ActionBoosterType) record.Reward, record.Amount, ItemGainReason.Event);
                break;
            case DailyRewardType.BallSkin:
                SingletonMono<BallSkinManager>.instance.UnlockMainBall(record.Amount, true);
                break;
            case DailyRewardType.Gold:
                // Gold scales with the current level's reward: an Amount of 3 with a level reward
                // of 100 grants 300.
                Singleton<GameData>.instance.AddGold(SingletonMono<LevelManager>.instance.GetCurrentLevelConfig().Reward * record.Amount);
                break;
            case DailyRewardType.Diamond:
                Singleton<GameData>.instance.AddDiamond(record.Amount);
                break;
        }
        // Stamping today together with advancing the index keeps CheckReward from offering the
        // next entry again on the same day.
        mData.LastClaimDay = DateTime.UtcNow.DayOfYear;
        mData.ClaimedDay++;
    }
}
