/*
 * Achievement popup that builds one row per configured achievement record once in Awake, then
 * refreshes every row each time it is initialised. Rows are cloned from the AchievementContent
 * template into Content, and the close button pops the popup.
 */
using AFramework;
using DunkMaster;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupAchievement : PopupBase
{
    public Button CloseButton;
    public Transform Content;

    public AchievementContent AchievementContent;

    private List<AchievementContent> mContentList;

    void Awake()
    {
        CloseButton.onClick.AddListener(() =>
        {
            Pop();
        });

        mContentList = new List<AchievementContent>();

        List<AchievementRecord> records = Singleton<AchievementManager>.instance.AchievementConfig.Record;

        for (int i = 0; i < records.Count; ++i )
        {
            // Each clone copies the template's active state at this moment, which is why the
            // template is hidden only after the loop.
            AchievementContent content = Instantiate<AchievementContent>(AchievementContent, Content);
            content.InitUI(records[i]);
            mContentList.Add(content);
        }

        // Hiding the template keeps it from showing as an extra, uninitialised row next to its
        // clones.
        AchievementContent.gameObject.SetActive(false);
    }

    public override void Init(params object[] initParams)
    {
        base.Init(initParams);

        UpdateUI();
    }

    public void UpdateUI()
    {
        for(int i = 0, iMax = mContentList.Count; i < iMax; ++i )
        {
            mContentList[i].UpdateUI();
        }
    }
}
