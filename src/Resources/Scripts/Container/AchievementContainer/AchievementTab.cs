/*
 * Builds the achievement list by cloning one row template for each record in AchievementManager's
 * config. It then refreshes every row. InitUI must run first because UpdateUI walks the list it
 * creates.
 */
using System.Collections.Generic;
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class AchievementTab : UIBehaviour
    {
        public Transform Content;
        public AchievementContent AchievementTabContent;
        public Button CloseButton;
        List<AchievementContent> mContentList;
        
        public void InitUI()
        {
            mContentList = new List<AchievementContent>();
            
            // Closing selects TabIndex.None on MainMenu instead of hiding this object directly.
            CloseButton.onClick.AddListener(() => { MainMenu.instance.SelectTab(MainMenu.TabIndex.None); });
            List<AchievementRecord> configs = AchievementManager.instance.AchievementConfig.Record;
            for (int i = 0; i < configs.Count; i++)
            {
                AchievementContent achievementContent = Instantiate(AchievementTabContent, Content);
                achievementContent.InitUI(configs[i]);
                mContentList.Add(achievementContent);
            }
            
            // The template is hidden only after the loop. Clones copy the template's active state
            // when instantiated, so hiding it first would make every row inactive.
            AchievementTabContent.gameObject.SetActive(false);

            UpdateUI();
        }

        public void UpdateUI()
        {
            for (int i = 0; i < mContentList.Count; i++)
            {
                mContentList[i].UpdateUI();
            }
        }
    }
}
