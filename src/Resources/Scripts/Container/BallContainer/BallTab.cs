/*
 * Builds the ball skin list by cloning a row template for each record in BallSkinManager's main
 * ball config. InitUI subscribes UpdateUI to ads-viewed, diamond-change and ball-unlock events.
 * These events can change which balls are affordable or owned, and each one refreshes every row.
 * OnEnable also refreshes, so reopening the tab shows current state.
 */
using AFramework;
using AFramework.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class BallTab : UIBehaviour
    {
        public Transform Content;
        public BallTabContent BallTabContent;
        public Button FullCloseButton;
        public Button CloseButton;

        List<BallTabContent> mContentList;

        public void InitUI()
        {
            SingletonMono<AdsManager>.instance.AdsViewedEvent += UpdateUI;
            GameData.instance.EventOnDiamondChange += UpdateUI;
            SingletonMono<BallSkinManager>.instance.EventBallUnlock += UpdateUI;
            // Both close buttons hand control back to MainMenu by selecting TabIndex.None.
            FullCloseButton.onClick.AddListener(() => { MainMenu.instance.SelectTab(MainMenu.TabIndex.None); });
            CloseButton.onClick.AddListener(() => { MainMenu.instance.SelectTab(MainMenu.TabIndex.None); });

            mContentList = new List<BallTabContent>();
            var configs = SingletonMono<BallSkinManager>.instance.GetMainBallConfig().Record;
            for (int i = 0; i < configs.Count; i++)
            {
                BallTabContent ballContent = Instantiate(BallTabContent, Content);
                ballContent.InitUI(configs[i]);
                mContentList.Add(ballContent);
            }
            
            // The template is deactivated after cloning so the clones are created active.
            BallTabContent.gameObject.SetActive(false);
            UpdateUI();
        }

        private void OnEnable()
        {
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
