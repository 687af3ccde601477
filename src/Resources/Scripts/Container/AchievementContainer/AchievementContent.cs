/*
 * Renders one achievement row. InitUI stores the config and wires the claim button, and UpdateUI
 * reads live progress from AchievementManager to show the next tier's requirement, progress bar,
 * reward and stars. Claiming calls the manager, refreshes this row and plays a reward effect, so
 * InitUI must run before UpdateUI or any claim.
 */
using AFramework;
using AFramework.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DunkMaster
{
    public class AchievementContent : UIBehaviour
    {
        public Image IconImage;
        public Image[] StarImage;
        public Text NameText;
        public Text DescriptionText;
        public Text CurrentText;
        public Image ProgressImage;
        public Button ClaimButton;
        public Text RewardText;

        AchievementIndex Index;
        AchievementRecord Config;

        public void InitUI(AchievementRecord config)
        {
            Config = config;
            Index = config.Index;
            IconImage.sprite = config.IconSprite;
            IconImage.preserveAspect = true;
            NameText.text = config.Name;

            // Each InitUI call adds another listener, so call it once per row.
            ClaimButton.onClick.AddListener(() =>
            {
                AchievementManager.instance.ClaimReward(Index);
                UpdateUI();
                MainMenu.instance.AddRewardEffectUI(true, ClaimButton.transform.position,
                    SingletonMono<PopupManager>.instance.transform);
            });
        }

        public void UpdateUI()
        {
            var achievementData = AchievementManager.instance.GetAchievementData(Index);
            // The next tier is ClaimedLevel + 1, capped at the requirement count: with three
            // requirements and ClaimedLevel 2, the index is 3, which selects the completed state.
            var currentPairIndex = Mathf.Min(achievementData.ClaimedLevel + 1, Config.Requirement.Length);
            // Progress is the sum of both point counters.
            var currentPoint = achievementData.CurrentPoint + achievementData.CurrenBigPoint;
            if (currentPairIndex == Config.Requirement.Length)
            {
                DescriptionText.text = $"COMPLETE!";
                // Hides the whole progress group through CurrentText's parent.
                CurrentText.transform.parent.gameObject.SetActive(false);
                RewardText.gameObject.SetActive(false);
                ClaimButton.gameObject.SetActive(false);
            }
            else
            {
                BigInteger requirement = new BigInteger(Config.Requirement[currentPairIndex]);
                DescriptionText.text = string.Format(Config.Description, requirement.ToDisplayString(false));
                CurrentText.gameObject.SetActive(true);
                CurrentText.text = $"{currentPoint.ToDisplayString(false)}/{requirement.ToDisplayString(false)}";
                ProgressImage.fillAmount = Mathf.Clamp01((currentPoint / requirement).ToFloat());
                RewardText.text = $"Reward {Config.Reward[currentPairIndex].Amount}";
                // The button can be pressed only once the requirement is met.
                ClaimButton.interactable = currentPoint >= requirement;
            }

            for (int i = 0; i < StarImage.Length; i++)
            {
                // Star i shows once ClaimedLevel reaches i, so ClaimedLevel 0 lights the first
                // star.
                StarImage[i].gameObject.SetActive(achievementData.ClaimedLevel >= i);
            }
        }
    }
}
