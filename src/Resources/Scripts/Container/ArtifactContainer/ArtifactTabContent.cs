/*
 * Shows one artifact row and lets the player buy that artifact's next level. InitUI stores the
 * record and wires the upgrade button. RefreshUI sets the progress, price and button state from
 * ArtifactManager. The button handler reads the price back from PriceText, so RefreshUI must have
 * written a price before a click can upgrade.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class ArtifactTabContent : UIBehaviour
    {
        public Image IconImage;
        public Text NameText;
        public Text DescriptionText;
        public Image ProgressImage;
        public Text MultiplierText;
        public Button UpgradeButton;
        public Text PriceText;
        public Text StatusText;

        int Index;
        ArtifactRecord mData;

        public void InitUI(ArtifactRecord config)
        {
            Index = config.Index;
            mData = config;
            IconImage.sprite = config.IconSprite;
            NameText.text = config.Name;
            MultiplierText.text = $"x{mData.BonusMultiplier}";
            UpgradeButton.onClick.AddListener(() =>
            { 
                // Parses the shown price text and passes it as the cost. Sound and effect play
                // only when ArtifactManager reports the upgrade succeeded.
                if (ArtifactManager.instance.Upgrade(Index, int.Parse(PriceText.text)))
                {
                    SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                    MainMenu.instance.SpawnUpgradeEffect(UpgradeButton.transform.position);
                }
            });
        }

        public void RefreshUI()
        {
            // The record's Description is a format string whose {0} takes the current bonus.
            DescriptionText.text = string.Format(mData.Description, ArtifactManager.instance.GetArtifactBonus(Index));

            var currentLevel = ArtifactManager.instance.GetArtifactLevel(Index);
            // The fill equals the level over the number of prices, clamped to full. With 5 prices,
            // level 3 gives 0.6 and level 7 gives 1.
            ProgressImage.fillAmount = (float)Mathf.Clamp(currentLevel, 0, mData.PriceList.Count) / (float)mData.PriceList.Count;

            // MAX is checked before LOCKED, so a maxed artifact always reads MAX. The current
            // level also indexes PriceList below, so it must be less than Count there.
            if (currentLevel >= mData.PriceList.Count)
            {
                StatusText.gameObject.SetActive(true);
                PriceText.gameObject.SetActive(false);
                StatusText.text = "MAX";
                UpgradeButton.interactable = false;
            }
            else if (!ArtifactManager.instance.IsArtifactUnlocked(Index))
            {
                StatusText.gameObject.SetActive(true);
                PriceText.gameObject.SetActive(false);
                StatusText.text = "LOCKED";
                UpgradeButton.interactable = false;
            }
            else
            {
                StatusText.gameObject.SetActive(false);
                PriceText.gameObject.SetActive(true);
                PriceText.text = mData.PriceList[ArtifactManager.instance.GetArtifactLevel(Index)].ToString();
                // The button is enabled only when the next level's price is no more than the
                // player's artifact points.
                UpgradeButton.interactable = mData.PriceList[ArtifactManager.instance.GetArtifactLevel(Index)] 
                    <= ArtifactManager.instance.GetArtifactPoint();
            }
        } 
    }
}
