namespace DunkMaster
{
	/// <summary>GameManager's rage steps: taps fill the rage bar, which drains over time.</summary>
	public enum RageType
	{
		None,
		Low,
		Medium,
		High,
		Ultra,
	}

	/// <summary>In this order: DailyRewardManager.DailyRewardType casts onto it.</summary>
	public enum ActionBoosterType
	{
		Autotap,
		SkillDunk,
		MoneyRain,
		DoubleDamage,
	}

	public enum ItemGainReason
	{
		Buy,
		Event,
		Tutorial,
		Ads,
	}

	public enum AchievementIndex
	{
		TapMaster,
		CollectMoney,
		UpgradeCharacter,
		DefeatEnemy,
		DefeatBoss,
		DefeatMiniBoss,
		ReachLevel,
		TapPower,
		OpenChest,
	}
}

// ShopConfig names these without the DunkMaster namespace.
public enum ItemUnlockRequirement
{
	None,
	Gold,
	Diamond,
	RealMoney,
	Playtime,
	TotalAds,
	ReachLevel,
	Ads,
	Daily,
}

public enum ShopItemRewardType
{
	Gold,
	Diamond,
	ForeverBooster,
	RandomBooster,
}
