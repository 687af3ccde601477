/*
 * Builds the artifact upgrade list by cloning a row template for each ArtifactManager record. The
 * tab refreshes all rows whenever ArtifactManager raises EventOnArtifactUpdated. Each InitUI call
 * adds another subscription and another full set of rows.
 */
using System.Collections.Generic;
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class ArtifactTab : UIBehaviour
    {
        public Button FullCloseButton;
        public Button CloseButton;
        public Transform Content;
        public ArtifactTabContent ArtifactTabContent;
        List<ArtifactTabContent> mContentList;

        public void InitUI()
        {
            ArtifactManager.instance.EventOnArtifactUpdated += UpdateUI;
            
            mContentList = new List<ArtifactTabContent>();
            // The full-screen and regular close buttons both return MainMenu to TabIndex.None.
            FullCloseButton.onClick.AddListener(() => { MainMenu.instance.SelectTab(MainMenu.TabIndex.None); });
            CloseButton.onClick.AddListener(() => { MainMenu.instance.SelectTab(MainMenu.TabIndex.None); });

            List<ArtifactRecord> configs = ArtifactManager.instance.ArtifactConfig.Record;
            for (int i = 0; i < configs.Count; i++)
            {
                ArtifactTabContent artifactContent = Instantiate(ArtifactTabContent, Content);
                artifactContent.InitUI(configs[i]);
                mContentList.Add(artifactContent);

                // Only the first artifact row's upgrade button gets a TutorialButton component.
                if (i == 0)
                {
                    artifactContent.UpgradeButton.gameObject.AddComponent<TutorialButton>();
                }
            }

            // Hidden after cloning so the clones stay active while the template does not show.
            ArtifactTabContent.gameObject.SetActive(false);

            UpdateUI();
        }

        public void UpdateUI()
        {
            for (int i = 0; i < mContentList.Count; i++)
            {
                mContentList[i].RefreshUI();
            }
        }
    }
}
