/*
 * Announces a reached level, passed as the first Init parameter, and offers a big chest. While
 * LevelManager reports a level below 4, only the free button shows. From level 4 on, the chest
 * requires a rewarded video, and a skip button appears later. Both chest paths close this popup
 * before pushing PopupOpenBigChest.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using UnityEngine;
using UnityEngine.UI;

public class PopupReachLevel : PopupBase
{
    public Text TitleText;
    
    public Button FreeButton;
    public Button AdsButton;
    public Button SkipButton;

    private void Awake()
    {
        FreeButton.onClick.AddListener(() =>
        {
            Pop();
            SingletonMono<PopupManager>.instance.Push("PopupOpenBigChest", null);
        });

        AdsButton.onClick.AddListener(() =>
        {
            if (SingletonMono<GameManager>.instance.CheckInternet(true)
                  && SingletonMono<GameManager>.instance.CheckAds(true))
            {
                SingletonMono<AdsManager>.instance.ShowVideo((result) =>
                {
                    if (result == AdsManager.AdsVideoEndError.None)
                    {
                        Pop();
                        SingletonMono<PopupManager>.instance.Push("PopupOpenBigChest", null);
                    }
                });
            }
        });

        SkipButton.onClick.AddListener(() =>
        {
            Pop();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        TitleText.text = $"LEVEL {initParams[0]} REACHED";
        // For example, level 3 shows only the free button, while level 4 shows the ads and skip
        // buttons.
        FreeButton.gameObject.SetActive(SingletonMono<LevelManager>.instance.GetLevel() < 4);
        if (FreeButton.gameObject.activeSelf)
        {
            AdsButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
        }
        else
        {
            AdsButton.gameObject.SetActive(true);
            SkipButton.gameObject.SetActive(true);
            var skipButtonAnimator = SkipButton.gameObject.GetComponent<Animator>();
            // The scale is reset to zero because the instance is reused. The skip button's
            // Animator stays off while the tween runs and is turned back on when it completes.
            skipButtonAnimator.enabled = false;
            SkipButton.transform.localScale = Vector3.zero;
            SkipButton.transform.DOScale(1f, 0.3f).SetDelay(3f).OnComplete(() =>
            {
                skipButtonAnimator.enabled = true;
            });
        }
    }
}
