/*
 * Pays out gold earned while away. Init reads the amount from its first parameter as a BigInteger
 * and closes at once if it is missing or not positive. Otherwise the player can watch a rewarded
 * video to receive double the amount, or press skip to receive the plain amount.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using UnityEngine;
using UnityEngine.UI;

public class PopupOfflineGold : PopupBase
{
    public Text DescriptionText;
    public Text AmountText;
    public Button AdsButton;
    public Button SkipButton;

    private BigInteger mOfflineGold;

    private void Awake()
    {
        AdsButton.onClick.AddListener(() =>
        {
            if (SingletonMono<GameManager>.instance.CheckInternet(true)
                        && SingletonMono<GameManager>.instance.CheckAds(true))
            {
                SingletonMono<AdsManager>.instance.ShowVideo((result) =>
                {
                    if (result == AdsManager.AdsVideoEndError.None)
                    {
                        // Only a video that ends without error pays out; for example, 500 offline
                        // gold becomes 1000. On any other result the popup stays open.
                        Singleton<GameData>.instance.AddGold(mOfflineGold * 2);
                        Pop();
                    }
                });
            }
        });

        SkipButton.onClick.AddListener(() =>
        {
            Singleton<GameData>.instance.AddGold(mOfflineGold);
            Pop();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);

        if (initParams == null || initParams[0] == null || (BigInteger)initParams[0] <= 0)
        {
            Pop();
            return;
        }

        mOfflineGold = (BigInteger)initParams[0];
        var moneyDisplay = mOfflineGold.ToDisplayString(false);

        DescriptionText.text = $"YOU'VE EARNED {moneyDisplay}";
        AmountText.text = moneyDisplay;

        // The scale is reset to zero on each Init because the instance is reused, so the skip
        // button appears late every time.
        SkipButton.transform.localScale = Vector3.zero;
        SkipButton.transform.DOScale(1f, 0.3f).SetDelay(3f);
    }
}
