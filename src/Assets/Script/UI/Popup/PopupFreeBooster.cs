/*
 * Offers one random booster for free, either behind a rewarded video with an 8-second countdown
 * that closes the popup when it runs out, or directly when opened with a true first argument. Init
 * picks which buttons show and, in the ad case, starts the countdown coroutine. The listeners set
 * in Awake stop that coroutine, close the popup and grant the reward. ClaimReward adds the booster
 * and pushes a chest popup that shows it.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopupFreeBooster : PopupBase
{
    public const float MaxCountdownTime = 8f;
    public Image[] CountdownImage;

    public Button AdsButton;
    public Button SkipButton;
    public Button FreeButton;

    public GameObject ScaleEffectHolder;

    private float mCurrentCountdown;
    /// <summary>
    /// One wait object is reused for every yield, so the countdown loop does not allocate a new one
    /// each frame.
    /// </summary>
    private WaitForEndOfFrame mWait = new WaitForEndOfFrame();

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
                        StopAllCoroutines();
                        Pop();
                        ClaimReward();
                    }
                    else
                    {
                        mCurrentCountdown = MaxCountdownTime;
                    }
                });
                // Resetting the countdown when the video is requested, and again if it fails,
                // keeps the timer from running out and closing the popup during or right after the
                // ad.
                mCurrentCountdown = MaxCountdownTime;
            }
        });

        SkipButton.onClick.AddListener(() =>
        {
            Pop();
        });

        FreeButton.onClick.AddListener(() =>
        {
            StopAllCoroutines();
            Pop();
            ClaimReward();
        });
    }

    private void ClaimReward()
    {
        // Random.Range with ints excludes the upper bound, so the type is one of ActionBoosterType
        // values 0 to 3.
        ActionBoosterType type = (ActionBoosterType)Random.Range(0, 4);
        // The booster count is the chest-reward artifact multiplier rounded to an int, so a
        // multiplier of 1.6 gives 2.
        int amount = Mathf.RoundToInt(Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xChestReward));
        SingletonMono<BoosterManager>.instance.BuyBooster(type, amount, ItemGainReason.Ads);
        SingletonMono<PopupManager>.instance.Push("PopupOpenSmallChest", new object[] { type, amount });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        mCurrentCountdown = MaxCountdownTime;
        // Only a boxed true as the first argument selects the free mode; null or empty params fall
        // back to the ad mode.
        var isRetryFail = initParams != null && initParams.Length > 0 && (bool)initParams[0] == true;

        if (isRetryFail)
        {
            AdsButton.gameObject.SetActive(false);
            SkipButton.gameObject.SetActive(false);
            FreeButton.gameObject.SetActive(true);
            ScaleEffectHolder.gameObject.SetActive(false);
            for (int i = 0; i < CountdownImage.Length; i++)
            {
                CountdownImage[i].gameObject.SetActive(false);
            }
        }
        else
        {
            AdsButton.gameObject.SetActive(true);
            SkipButton.gameObject.SetActive(true);
            FreeButton.gameObject.SetActive(false);

            ScaleEffectHolder.gameObject.SetActive(true);
            ScaleEffectHolder.transform.localScale = Vector3.zero;
            // The options group pops in from zero scale after a 2-second delay and takes 0.3
            // seconds to grow.
            ScaleEffectHolder.transform.DOScale(1f, 0.3f).SetDelay(2f);

            for (int i = 0; i < CountdownImage.Length; i++)
            {
                CountdownImage[i].gameObject.SetActive(true);
                CountdownImage[i].fillAmount = 1f;
            }
            StartCoroutine(CRStartCountdown());
        }
    }

    private IEnumerator CRStartCountdown()
    {
        do
        {
            mCurrentCountdown -= Time.deltaTime;
            // Clamping keeps the last frame's fill at 0 instead of negative; with 6 seconds left
            // the fill is 6 / 8 = 0.75.
            var fillAmount = Mathf.Clamp(mCurrentCountdown, 0f, MaxCountdownTime) / MaxCountdownTime;
            for (int i = 0; i < CountdownImage.Length; i++)
            {
                CountdownImage[i].fillAmount = fillAmount;
            }

            yield return mWait;

        } while (mCurrentCountdown > 0f);

        // Reached when the time runs out; the ad-success and free paths stop the coroutine before
        // it gets here.
        Pop();
    }
}
