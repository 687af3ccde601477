/*
 * Opens a big chest. Init rolls a random reward for each item slot, grants it at once, and hides
 * the items and the close button. A light flash fades in and out over one second, then CREffect
 * reveals the items one by one, 0.5 seconds apart, while the close button scales in after one
 * second. Opening also adds an OpenChest achievement step.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupOpenBigChest : PopupBase
{
    public Image LightEffect;
    public Animator[] ItemAnimator;
    public Image[] ItemImage;
    public Text[] ItemText;

    public Button CloseButton;

    public GameObject CloseButtonHolder;

    private void Awake()
    {
        CloseButton.onClick.AddListener(() =>
        {
            Pop();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        CloseButtonHolder.transform.localScale = Vector3.zero;
        Color lightColor = LightEffect.color;
        lightColor.a = 0f;
        LightEffect.color = lightColor;
        int boosterRange = 4;
        float multiplier = Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xChestReward);

        for (int i = 0; i < ItemImage.Length; i++)
        {
            // Range(0, 6) yields 0 to 5: values 0 to 3 pick a booster type, 4 gives gold and 5
            // gives diamonds, so boosters come up 4 times in 6.
            int curIndex = Random.Range(0, boosterRange + 1 + 1);

            if (curIndex < boosterRange)
            {
                ItemImage[i].sprite = SingletonMono<UIGlobalInfo>.instance.NormalBoosterRewardSprites[curIndex];
                // The booster count is the multiplier rounded, so 1.4 gives 1.
                int finalAmount = Mathf.RoundToInt(multiplier);
                SingletonMono<BoosterManager>.instance.BuyBooster((ActionBoosterType)curIndex, finalAmount, ItemGainReason.Event);
                ItemText[i].text = "x" + finalAmount;
            }
            else if (curIndex == boosterRange)
            {
                ItemImage[i].sprite = SingletonMono<UIGlobalInfo>.instance.GoldRewardSprite;
                // Gold is the current level's Reward times 20, scaled by the multiplier; Reward 50
                // with multiplier 1 gives 1000.
                BigInteger finalAmount = SingletonMono<LevelManager>.instance.GetCurrentLevelConfig().Reward * 20 * multiplier;
                Singleton<GameData>.instance.AddGold(finalAmount);
                ItemText[i].text = finalAmount.ToShortDisplayString();
            }
            else
            {
                ItemImage[i].sprite = SingletonMono<UIGlobalInfo>.instance.DiamondRewardSprite;
                // Diamonds are 5 times the multiplier, rounded, so a multiplier of 1.2 gives 6.
                int finalAmount = Mathf.RoundToInt(5 * multiplier);
                Singleton<GameData>.instance.AddDiamond(finalAmount);
                ItemText[i].text = finalAmount.ToString();
            }

            // The animator is disabled so the zero scale holds until CREffect turns it back on and
            // plays the appear clip.
            ItemAnimator[i].enabled = false;
            ItemAnimator[i].transform.localScale = Vector3.zero;
        }

        Sequence lightEffect = DOTween.Sequence();
        lightEffect.Append(LightEffect.DOFade(1f, .5f));
        lightEffect.Append(LightEffect.DOFade(0f, .5f));
        // The item reveal starts only after both fades have finished.
        lightEffect.OnComplete(() =>
        {
            StartCoroutine(CREffect());
        });
        lightEffect.Play();

        Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.OpenChest);
    }

    private IEnumerator CREffect()
    {
        // This tween starts before the loop, so the close button appears after one second while
        // items are still being revealed.
        CloseButtonHolder.transform.DOScale(1f, 0.5f).SetDelay(1f);
        for (int i = 0; i < ItemAnimator.Length; i++)
        {
            ItemAnimator[i].enabled = true;
            ItemAnimator[i].Play("BigChestItemAppear");
            yield return new WaitForSeconds(0.5f);
        }
    }
}
