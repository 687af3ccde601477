/*
 * Shows one ball skin in a menu list and drives its single button, which either selects the skin
 * or tries to unlock it. InitUI must run first: it stores the skin index, sets the icon and name,
 * looks up the matching unlock record from the skin manager's config and wires the click handler.
 * UpdateUI then sets which widgets are visible, their texts and whether the button is clickable,
 * based on unlock state and requirement type. Index and mData are shared by the click handler and
 * UpdateUI. Every successful select or unlock calls the main menu ball tab's UpdateUI so the whole
 * list redraws.
 */
using UnityEngine;
using UnityEngine.UI;

using AFramework;
using AFramework.UI;

using System;

namespace DunkMaster {
    public class BallTabContent : UIBehaviour
    {
        public Image IconImage;
        public Button SelectButton;
        public Text SelectText;
        public Text AdsProgress;
        public Text DiamondText;
        public GameObject UnlockInfo;
        public Text UnlockText;
        public Text NameText;
        public Text DescriptionText;

        /// <summary>
        /// Skin index copied from the config in InitUI; every manager query in this class uses it.
        /// </summary>
        private int Index;
        /// <summary>
        /// Unlock record whose Index matches; the click handler skips all unlock logic when it is
        /// null.
        /// </summary>
        private BallSkinData mData;

        public void InitUI(BallSkinData config)
        {
            Index = config.Index;
            IconImage.sprite = SingletonMono<BallSkinManager>.instance.GetMainBallSprite(config.Index);
            // Unlock rules come from this record in the manager's config list, not from the config
            // argument passed in.
            mData = SingletonMono<BallSkinManager>.instance.GetMainBallConfig().Record.Find(x => x.Index == Index);

            SelectButton.onClick.AddListener(delegate ()
            {
                // An unlocked skin is simply selected; a locked one branches on how it can be
                // unlocked.
                if (SingletonMono<BallSkinManager>.instance.IsMainBallUnlocked(Index))
                {
                    SingletonMono<BallSkinManager>.instance.SelectBallSkin(Index);
                    // The whole tab is refreshed, not just this entry, so the previously used
                    // skin's entry switches back to "Select".
                    SingletonUI<MainMenu>.instance.BallTab.UpdateUI();
                }
                else
                {
                    if (mData != null)
                    {
                        if (mData.RequirementType == ItemUnlockRequirement.Gold)
                        {
                            Debug.LogError("Should not have this unlock method");
                        }
                        else if (mData.RequirementType == ItemUnlockRequirement.Diamond)
                        {
                            // The skin is unlocked only if UseDiamond reports the spend succeeded;
                            // the value is parsed as an int, so "100" costs 100 diamonds.
                            if (Singleton<GameData>.instance.UseDiamond(int.Parse(mData.RequitementValue)))
                            {
                                SingletonMono<BallSkinManager>.instance.UnlockMainBall(Index, true);
                                SingletonUI<MainMenu>.instance.BallTab.UpdateUI();
                            }
                        }
                        else if (mData.RequirementType == ItemUnlockRequirement.RealMoney)
                        {
                            Debug.LogError("TODO");
                        }
                        else if (mData.RequirementType == ItemUnlockRequirement.Ads)
                        {
                            // Both checks must pass before a rewarded video is requested.
                            if (SingletonMono<GameManager>.instance.CheckInternet(true) && SingletonMono<GameManager>.instance.CheckAds(true))
                            {
                                SingletonMono<AdsManager>.instance.ShowVideo((AdsManager.AdsVideoEndError result) =>
                                {
                                    // Progress counts only when the video ends with no error, so
                                    // an error result leaves the count and the UI unchanged.
                                    if (result == AdsManager.AdsVideoEndError.None)
                                    {
                                        // Progress is stored before the threshold check, e.g.
                                        // stored 2, required "3": progress becomes 3, is saved,
                                        // and 3 >= 3 unlocks the skin.
                                        long progress = SingletonMono<BallSkinManager>.instance.GetUnlockProgress(Index) + 1;
                                        SingletonMono<BallSkinManager>.instance.UpdateUnlockProgress(Index, progress);
                                        if (progress >= long.Parse(mData.RequitementValue))
                                        {
                                            SingletonMono<BallSkinManager>.instance.UnlockMainBall(Index, true);
                                        }
                                        // The refresh runs even without an unlock so the "n/m"
                                        // counter shows the new count.
                                        SingletonUI<MainMenu>.instance.BallTab.UpdateUI();
                                    }
                                });
                            }
                        }
                    }
                }
            });

            NameText.text = config.Name;
        }

        public void UpdateUI()
        {
            // Cleared first because only some requirement cases below write a description.
            DescriptionText.text = string.Empty;

            if (SingletonMono<BallSkinManager>.instance.IsMainBallUnlocked(Index))
            {
                SelectButton.gameObject.SetActive(true);
                SelectText.gameObject.SetActive(true);
                AdsProgress.gameObject.SetActive(false);
                DiamondText.gameObject.SetActive(false);
                UnlockInfo.SetActive(false);

                // The currently used skin shows "Used" and gets a disabled button; others show
                // "Select".
                SelectText.text = Index == SingletonMono<BallSkinManager>.instance.GetCurrentMainBallIndex() ? "Used" : "Select";
                SelectButton.interactable = Index != SingletonMono<BallSkinManager>.instance.GetCurrentMainBallIndex();
            }
            else
            {
                // Locked: the button stays visible, everything else is hidden, then the switch
                // turns on what the requirement needs; cases that don't set interactable keep its
                // previous value.
                SelectButton.gameObject.SetActive(true);
                UnlockInfo.SetActive(false);
                SelectText.gameObject.SetActive(false);

                AdsProgress.gameObject.SetActive(false);
                DiamondText.gameObject.SetActive(false);

                switch (mData.RequirementType)
                {
                    case ItemUnlockRequirement.Diamond:
                        DiamondText.gameObject.SetActive(true);
                        DiamondText.text = mData.RequitementValue;

                        // Clickable only when the balance covers the price, e.g. 120 diamonds
                        // against "100" gives true.
                        SelectButton.interactable = Singleton<GameData>.instance.GetCurrentDiamond() >= int.Parse(mData.RequitementValue);
                        break;

                    case ItemUnlockRequirement.RealMoney:
                        SelectText.gameObject.SetActive(true);
                        SelectText.text = "22000D";
                        break;

                    case ItemUnlockRequirement.Daily:
                        SelectText.gameObject.SetActive(true);
                        DescriptionText.text = "Available in Daily Reward";
                        SelectText.text = "Locked";

                        SelectButton.interactable = false;
                        break;

                    case ItemUnlockRequirement.Playtime:
                        SelectText.gameObject.SetActive(true);
                        // Requirement is divided by 60 and rounded, current playtime by 3600 and
                        // floored, e.g. "120" shows 2 and a playtime of 5400 shows 1.
                        var time = float.Parse(mData.RequitementValue);
                        DescriptionText.text = string.Format("Play {0} hours. Current {1} hours",
                                                                 Mathf.RoundToInt(time / 60f),
                                                                 Mathf.FloorToInt((float)(Singleton<GameData>.instance.TotalPlaytime / 3600d)));
                        SelectText.text = "Locked";

                        SelectButton.interactable = false;
                        break;

                    case ItemUnlockRequirement.Ads:
                        // Ads skins keep the button usable so each click can play another video;
                        // the counter reads stored progress over the requirement, e.g. "1/3".
                        AdsProgress.gameObject.SetActive(true);
                        DescriptionText.text = string.Format("Watch {0} Video for this ball to unlock", mData.RequitementValue);
                        AdsProgress.text = string.Format("{0}/{1}",
                                                             SingletonMono<BallSkinManager>.instance.GetUnlockProgress(Index),
                                                             mData.RequitementValue);
                        break;

                    case ItemUnlockRequirement.TotalAds:
                        // This case, like Daily, Playtime and ReachLevel, only describes the
                        // condition and disables the button, so these skins can't be unlocked from
                        // this entry.
                        SelectText.gameObject.SetActive(true);
                        DescriptionText.text = string.Format("View {0} Total Ads. Current {1}", mData.RequitementValue,
                                                                 SingletonMono<AdsManager>.instance.TotalAdsViewed);

                        SelectText.text = "Locked";

                        SelectButton.interactable = false;
                        break;

                    case ItemUnlockRequirement.ReachLevel:
                        SelectText.gameObject.SetActive(true);
                        DescriptionText.text = string.Format("Reach level {0}!", mData.RequitementValue);
                        SelectText.text = "Locked";

                        SelectButton.interactable = false;
                        break;

                }
            }
        }
    }
}
