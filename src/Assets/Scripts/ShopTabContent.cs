/*
 * Shows one shop entry and handles its purchase. Init copies the config into the icon, name and
 * description, wires the buy button and shows the price. SetPrice shows just one of the gold,
 * diamond or real-money price labels and sets whether the button can be clicked, based on the
 * player's balance. OnBuy charges gold or diamonds and, when that succeeds, PurchaseSuccess grants
 * every reward and calls RefreshUI again. A real-money purchase is handed to the IAP manager
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;
using AFramework;
using AFramework.UI;
using DunkMaster;
using System;

public class ShopTabContent : UIBehaviour
{
    public Image IconImage;
    public Text NameText;
    public Text DescriptionText;
    public Button BuyButton;

    public Text GoldPrice;
    public Text DiamondPrice;
    public Text RealMoneyPrice;

    private ShopItemConfig mConfig;

    /// <summary>
    /// Expects at least one entry in ShopItemRewards, because the description fills its {0}
    /// placeholder with the first reward's amount. Each call adds one more OnBuy listener, so this
    /// is meant to run once per instance.
    /// </summary>
    public void Init(ShopItemConfig _config)
    {
        mConfig = _config;
        IconImage.sprite = mConfig.Icon;
        NameText.text = mConfig.Name;
        DescriptionText.text = string.Format(mConfig.Description, mConfig.ShopItemRewards[0].RewardAmount);

        BuyButton.onClick.AddListener(OnBuy);

        SetPrice(mConfig.RequirementType, mConfig.RequirementValue);

        RefreshUI();
    }

    /// <summary>
    /// All three price labels are hidden first, so only the label for the current requirement type
    /// stays visible.
    /// </summary>
    void SetPrice(ItemUnlockRequirement _type, string _priceText)
    {
        GoldPrice.gameObject.SetActive(false);
        DiamondPrice.gameObject.SetActive(false);
        RealMoneyPrice.gameObject.SetActive(false);
        switch (_type)
        {
            case ItemUnlockRequirement.Gold:
                GoldPrice.gameObject.SetActive(true);
                GoldPrice.text = _priceText;
                // The gold price is parsed as a BigInteger, so prices larger than an int can still
                // be compared with the player's balance.
                BuyButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= new AFramework.BigInteger(_priceText);
                break;
            case ItemUnlockRequirement.Diamond:
                DiamondPrice.gameObject.SetActive(true);
                DiamondPrice.text = _priceText;
                // int.Parse throws on text that is not a whole number, so diamond prices must be
                // stored as plain integers.
                BuyButton.interactable = Singleton<GameData>.instance.GetCurrentDiamond() >= int.Parse(_priceText);
                break;
            case ItemUnlockRequirement.RealMoney:
                RealMoneyPrice.gameObject.SetActive(true);
                IAPManager.IAPPackageInfo packageInfo = SingletonMono<IAPManager>.instance.FindPackage(mConfig.Id);
                // A localized store price is used only when it has more than one character.
                // Otherwise the configured price text is shown. This case leaves the button's
                // interactable state as it was.
                if(packageInfo != null && packageInfo.LocalPrice != null && packageInfo.LocalPrice.Length > 1)
                {
                    RealMoneyPrice.text = packageInfo.LocalCurrency + packageInfo.LocalPrice;
                }
                else
                {
                    RealMoneyPrice.text = _priceText;
                }
                break;
            default:
                Debug.LogError("[ERROR]Not support type " + _type);
                break;
        }
    }

    public void RefreshUI()
    {
        // Only the first reward decides how the entry refreshes. Entries with several rewards
        // still grant all of them in PurchaseSuccess.
        switch(mConfig.ShopItemRewards[0].RewardType)
        {
            case ShopItemRewardType.ForeverBooster:
                // For this reward type the amount field holds the booster type, not a count. For
                // example, an amount of 2 is cast to ForeverBoosterType value 2. If the booster
                // has not been bought, the price set earlier stays in place.
                if(Singleton<GameData>.instance.IsBoughtForeverBooster((GameData.ForeverBoosterType)mConfig.ShopItemRewards[0].RewardAmount))
                {
                    GoldPrice.gameObject.SetActive(false);
                    DiamondPrice.gameObject.SetActive(false);
                    RealMoneyPrice.gameObject.SetActive(true);
                    RealMoneyPrice.text = "Bought";
                    BuyButton.interactable = false;
                }
                break;
            case ShopItemRewardType.Gold:
                // The shown gold amount grows with the current level. For example, an amount of 5
                // with a level Reward of 100 is displayed as 500.
                DescriptionText.text = string.Format(mConfig.Description,
                    (mConfig.ShopItemRewards[0].RewardAmount * SingletonMono<LevelManager>.instance.GetCurrentLevelConfig().Reward).ToDisplayString(false));
                // Calling SetPrice again updates whether the button can be clicked, since the
                // balance may have changed since Init.
                SetPrice(mConfig.RequirementType, mConfig.RequirementValue);
                break;
            default:
                SetPrice(mConfig.RequirementType, mConfig.RequirementValue);
                break;
        }
    }

    void OnBuy()
    {
        switch(mConfig.RequirementType)
        {
            case ItemUnlockRequirement.Gold:
                // PurchaseSuccess runs only when UseGold returns true, so a failed charge grants
                // nothing.
                if(Singleton<GameData>.instance.UseGold(new BigInteger(mConfig.RequirementValue)))
                {
                    PurchaseSuccess();
                }
                break;
            case ItemUnlockRequirement.Diamond:
                if (Singleton<GameData>.instance.UseDiamond(int.Parse(mConfig.RequirementValue)))
                {
                    PurchaseSuccess();
                }
                break;
            case ItemUnlockRequirement.RealMoney:
                // No rewards are granted here; this path never calls PurchaseSuccess.
                SingletonMono<IAPManager>.instance.PurchaseItem(mConfig.Id);
                break;
            default:
                Debug.LogError("Not Support");
                break;
        }
    }

    void PurchaseSuccess()
    {
        for(int i = 0; i < mConfig.ShopItemRewards.Count; ++i)
        {
            ShopItemReward reward = mConfig.ShopItemRewards[i];
            switch (reward.RewardType)
            {
                // This uses the same level scaling as the description, so the gold granted matches
                // the amount shown.
                case ShopItemRewardType.Gold:
                    Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.OpenChest, 1);
                    Singleton<GameData>.instance.AddGold(reward.RewardAmount * SingletonMono<LevelManager>.instance.GetCurrentLevelConfig().Reward);
                    break;
                case ShopItemRewardType.Diamond:
                    Singleton<GameData>.instance.AddDiamond(reward.RewardAmount);
                    break;
                case ShopItemRewardType.ForeverBooster:
                    Singleton<GameData>.instance.BuyForeverBooster((GameData.ForeverBoosterType)reward.RewardAmount);
                    break;
                case ShopItemRewardType.RandomBooster:
                    Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.OpenChest, 1);
                    // The integer overload of Random.Range excludes its upper bound, so the
                    // booster type is 0 to 3.
                    ActionBoosterType boosterType = (ActionBoosterType)UnityEngine.Random.Range(0, 4);
                    // The chest multiplier is rounded to a whole count. For example, 1.6 gives 2
                    // boosters and 1.4 gives 1.
                    int boosterNum = Mathf.RoundToInt(Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xChestReward));
                    SingletonMono<BoosterManager>.instance.BuyBooster(boosterType, boosterNum, ItemGainReason.Buy);
                    SingletonMono<PopupManager>.instance.Push("PopupOpenSmallChest", boosterType, boosterNum);
                    break;
                default:
                    Debug.LogError("Unhandle shop reward");
                    break;
            }
        }

        // Refreshing afterwards shows "Bought" for a forever booster and rechecks whether the
        // player can still afford the price.
        RefreshUI();
    }
}
