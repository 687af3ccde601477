/*
 * Shows the daily reward track as a popup. Init marks each slot as claimed, today's or upcoming
 * from the day index passed in, and copies today's reward into the large header display. Pressing
 * the claim button closes the popup and then asks DailyRewardManager to claim.
 */
using AFramework;
using DG.Tweening;
using DunkMaster;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyReward : PopupBase
{
    public Button ClaimButton;
    public Image CurrentRewardImage;
    public Text CurrentDayText;
    public Text CurrentAmountText;
    public DailyRewardContent[] RewardContent;

    private void Awake()
    {
        ClaimButton.onClick.AddListener(() =>
        {
            Pop();
            Singleton<DailyRewardManager>.instance.ClaimReward();
        });
    }

    public override void Init(object[] initParams)
    {
        base.Init(initParams);
        // initParams[0] must be a boxed int holding the zero-based index of today's slot; a
        // missing or non-int argument throws here.
        int curCheckReward = (int)initParams[0];
        List<DailyRewardConfigData> records = Singleton<DailyRewardManager>.instance.Config.Record;

        if (records.Count != RewardContent.Length)
        {
            Debug.LogError("ERRORRRRRRRRRR");
        }

        for (int i = 0; i < RewardContent.Length; i++)
        {
            DailyRewardContent curContent = RewardContent[i];
            curContent.RewardImage.sprite = records[i].Icon;
            if (i == curCheckReward)
            {
                curContent.DayText.text = "Today";
                curContent.ClaimObj.SetActive(true);
                // Ball skins show a count of 1 but hide the amount's parent object. Gold scales
                // Amount by the current level's Reward, so Reward 100 and Amount 3 display as 300
                // through ToShortDisplayString.
                if (records[i].Reward == DailyRewardManager.DailyRewardType.BallSkin)
                {
                    curContent.RewardAmount.text = "1";
                    curContent.RewardAmount.transform.parent.gameObject.SetActive(false);
                }
                else if (records[i].Reward == DailyRewardManager.DailyRewardType.Gold)
                {
                    curContent.RewardAmount.text = (SingletonMono<LevelManager>.instance.GetCurrentLevelConfig().Reward * records[i].Amount).ToShortDisplayString();
                }
                else
                {
                    curContent.RewardAmount.text = records[i].Amount.ToString();
                }

                CurrentRewardImage.sprite = records[i].Icon;
                CurrentAmountText.text = curContent.RewardAmount.text;
                // Today's icon is enlarged to 1.2; the other branches set scale back to 1 so a
                // slot enlarged by an earlier Init does not stay enlarged.
                curContent.RewardImage.transform.localScale = new Vector3(1.2f, 1.2f, 1f);

                // IsActive reflects the hierarchy, so for a ball-skin reward, whose amount parent
                // was just deactivated, the header amount is hidden too.
                CurrentAmountText.transform.parent.gameObject.SetActive(curContent.RewardAmount.IsActive());
            }
            else if (i < curCheckReward)
            {
                curContent.DayText.text = "Claimed";
                curContent.ClaimObj.SetActive(false);
                curContent.RewardImage.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                // Upcoming slots are labelled one-based, so index 3 shows "Day 4".
                curContent.DayText.text = "Day " + (i + 1);
                curContent.ClaimObj.SetActive(false);
                curContent.RewardImage.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }
}
