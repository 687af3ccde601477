/*
 * Asset listing daily rewards, each with an icon, reward type and amount; DayIndex is not
 * serialized, so it holds runtime values only.
 */
using System;
using System.Collections.Generic;
using DunkMaster;
using UnityEngine;

[CreateAssetMenu]
public class DailyRewardConfig : ScriptableObject
{
    public List<DailyRewardConfigData> Record;
}

[Serializable]
public class DailyRewardConfigData
{
    [NonSerialized]
    public int DayIndex;
    public Sprite Icon;
    public DailyRewardManager.DailyRewardType Reward;
    public int Amount;
}
