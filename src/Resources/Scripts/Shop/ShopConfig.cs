/*
 * Shop catalogue asset: a list of items, each with an id, display text, an icon, an unlock
 * requirement type with its value kept as a string, and a list of typed reward amounts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ShopItemReward
{
    public ShopItemRewardType RewardType;
    public int RewardAmount;
}

[Serializable]
public class ShopItemConfig
{
    public string Id;
    public string Name;
    public string Description;
    public Sprite Icon;
    public ItemUnlockRequirement RequirementType;
    public string RequirementValue;
    public List<ShopItemReward> ShopItemRewards;
}

[CreateAssetMenu(menuName = "ScriptableObject/ShopConfig")]
public class ShopConfig : ScriptableObject
{
    public List<ShopItemConfig> Data;
}
