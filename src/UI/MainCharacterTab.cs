/*
 * Drives the upgrade panel for the main character's four stats and the cat's five items. InitUI
 * wires each upgrade button to a call on MainCharacter or Cat, followed by a redraw of that group.
 * It then draws both groups and subscribes OnGoldChange to the gold event. UpdateMCUI and
 * UpdateCatUI write only the level, progress, description and price texts. OnGoldChange alone
 * decides which upgrade buttons can be pressed, by comparing current gold to each price. OnEnable
 * repeats the full redraw once InitUI has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

using AFramework;
using AFramework.UI;

namespace DunkMaster {
    public class MainCharacterTab : UIBehaviour {
        /// <summary>
        /// Levels per progress-bar cycle. The fill is (level % 25) / 25, so level 30 shows 5/25 =
        /// 0.2, and level 25 or 50 shows an empty bar.
        /// </summary>
        private const float LevelThreshold = 25f;

        public Button FullCloseButton;
        public Button CloseButton;

        public MCTabContent MCDamage;
        public MCTabContent MCFactor;
        public MCTabContent MCCritical;
        public MCTabContent MCAccuracy;

        public MCTabContent Headwear;
        public MCTabContent Face;
        public MCTabContent Accessories;
        public MCTabContent Outerwear;
        public MCTabContent Pant;

        /// <summary>
        /// Set as the last step of InitUI, so OnEnable does nothing when the panel is enabled
        /// before InitUI has run.
        /// </summary>
        private bool mInited;
        /// <summary>
        /// Redraws both groups and recomputes the button states each time the panel is shown, but
        /// only after InitUI has completed.
        /// </summary>
        void OnEnable()
        {
            if (!mInited)
            {
                return;
            }

            UpdateMCUI();
            UpdateCatUI();

            OnGoldChange();
        }
        /// <summary>
        /// Call once. Each call adds another set of listeners, components and gold-event
        /// subscriptions, so a second call would make one click run its upgrade twice.
        /// </summary>
        public void InitUI()
        {
            // Both close buttons do the same thing: they ask MainMenu to select no tab.
            FullCloseButton.onClick.AddListener(delegate ()
            {
                SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None);
            });

            CloseButton.onClick.AddListener(delegate ()
            {
                SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None);
            });

            // Every upgrade handler follows the same order. It performs the upgrade, redraws that
            // group so the level, price and description show the new level, then plays the upgrade
            // sound and spawns an effect at the button's world position. Interactability is not
            // changed here; it changes only through OnGoldChange.
            MCDamage.UpgradeButton.onClick.AddListener(delegate ()
            {
                // Calling UpdateMCUI after the upgrade shows the post-upgrade level and price;
                // reversing the two would leave stale values on screen until the next redraw.
                SingletonMono<MainCharacter>.instance.UpgradeDamage();
                UpdateMCUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(MCDamage.UpgradeButton.transform.position);
            });

            // EventTrigger and HoldButton are added at runtime right after the click listener. The
            // same pair is added to all nine upgrade buttons.
            MCDamage.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            MCDamage.UpgradeButton.gameObject.AddComponent<HoldButton>();

            MCFactor.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<MainCharacter>.instance.UpgradeDamageFactor();
                UpdateMCUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(MCFactor.UpgradeButton.transform.position);
            });

            MCFactor.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            MCFactor.UpgradeButton.gameObject.AddComponent<HoldButton>();

            MCCritical.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<MainCharacter>.instance.UpgradeCrit();
                UpdateMCUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(MCCritical.UpgradeButton.transform.position);
            });

            MCCritical.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            MCCritical.UpgradeButton.gameObject.AddComponent<HoldButton>();

            MCAccuracy.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<MainCharacter>.instance.UpgradeAccuracy();
                UpdateMCUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(MCAccuracy.UpgradeButton.transform.position);
            });

            MCAccuracy.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            MCAccuracy.UpgradeButton.gameObject.AddComponent<HoldButton>();

            // The cat item labels are assigned here in code, overwriting any text the prefab
            // holds. The four stat labels are not assigned in this class.
            Headwear.NameText.text = "Dog Hat";
            Headwear.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<Cat>.instance.UpgradeHeadwear();
                UpdateCatUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(Headwear.UpgradeButton.transform.position);
            });
            Headwear.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            Headwear.UpgradeButton.gameObject.AddComponent<HoldButton>();

            Face.NameText.text = "Dog Weapon";
            Face.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<Cat>.instance.UpgradeFace();
                UpdateCatUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(Face.UpgradeButton.transform.position);
            });
            Face.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            Face.UpgradeButton.gameObject.AddComponent<HoldButton>();

            Accessories.NameText.text = "Dog Cigar";
            Accessories.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<Cat>.instance.UpgradeAccessories();
                UpdateCatUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(Accessories.UpgradeButton.transform.position);
            });
            Accessories.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            Accessories.UpgradeButton.gameObject.AddComponent<HoldButton>();

            Outerwear.NameText.text = "Dog Sunglasses";
            Outerwear.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<Cat>.instance.UpgradeOuterwear();
                UpdateCatUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(Outerwear.UpgradeButton.transform.position);
            });
            Outerwear.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            Outerwear.UpgradeButton.gameObject.AddComponent<HoldButton>();

            Pant.NameText.text = "Dog Necklace";
            Pant.UpgradeButton.onClick.AddListener(delegate ()
            {
                SingletonMono<Cat>.instance.UpgradePant();
                UpdateCatUI();

                SingletonMono<SoundManager>.instance.PlaySFX(SoundManager.SOUND_SFX.UPGRADE);
                SingletonUI<MainMenu>.instance.SpawnUpgradeEffect(Pant.UpgradeButton.transform.position);
            });
            Pant.UpgradeButton.gameObject.AddComponent<EventTrigger>();
            Pant.UpgradeButton.gameObject.AddComponent<HoldButton>();

            // Initial draw, so the panel is correct on first display before any gold change or
            // OnEnable.
            UpdateMCUI();
            UpdateCatUI();
            OnGoldChange();

            // Subscribed after the first direct OnGoldChange call. Every later gold change
            // recomputes the interactable state of all nine buttons.
            Singleton<GameData>.instance.EventOnGoldChange += OnGoldChange;

            mInited = true;
        }

        /// <summary>
        /// Reads each stat's level, current value and next price from MainCharacter and writes them
        /// to that stat's tab. Its only effect on buttons is hiding the accuracy button.
        /// </summary>
        public void UpdateMCUI()
        {
            // Each block reads the level once and reuses it for both the label and the fill. For
            // example, level 7 gives "Lv 7" and a fill of 7/25 = 0.28.
            var damageLv = SingletonMono<MainCharacter>.instance.GetDamageLv();
            MCDamage.LevelText.text = string.Format("Lv {0}", damageLv.ToString());
            MCDamage.ProgressImage.fillAmount = (damageLv % LevelThreshold) / LevelThreshold;
            MCDamage.DescriptionText.text = string.Format("Power of a shoot: {0}",
                                                              SingletonMono<MainCharacter>.instance.GetCurrentDamage().ToDisplayString());
            // This is the same price OnGoldChange compares against gold, so the shown price and
            // the button state agree.
            MCDamage.PriceText.text = SingletonMono<MainCharacter>.instance.GetUpgradeDamagePrice().ToDisplayString();

            var factorLv = SingletonMono<MainCharacter>.instance.GetDamageFactorLv();
            MCFactor.LevelText.text = string.Format("Lv {0}", factorLv.ToString());
            MCFactor.ProgressImage.fillAmount = (factorLv % LevelThreshold) / LevelThreshold;
            // The factor is shown with two decimals, so 1.5 becomes 1.50. The other values use
            // ToDisplayString instead.
            MCFactor.DescriptionText.text = string.Format("Score of a ball: {0}",
                                                              SingletonMono<MainCharacter>.instance.GetCurrentDamageFactor().ToString("0.00"));
            MCFactor.PriceText.text = SingletonMono<MainCharacter>.instance.GetUpgradeDamageFactorPrice().ToDisplayString();

            var critLv = SingletonMono<MainCharacter>.instance.GetCritLv();
            MCCritical.LevelText.text = string.Format("Lv {0}", critLv.ToString());
            MCCritical.ProgressImage.fillAmount = (critLv % LevelThreshold) / LevelThreshold;
            // The chance is a fraction scaled to a percent, so 0.05 shows as 5%. Min and max are
            // inserted with default formatting.
            MCCritical.DescriptionText.text = string.Format("Have {0}% chance to make\nx{1}-{2} critical shoot",
                                                                SingletonMono<MainCharacter>.instance.GetCritChance() * 100,
                                                                SingletonMono<MainCharacter>.instance.GetCritMin(),
                                                                SingletonMono<MainCharacter>.instance.GetCritMax());
            MCCritical.PriceText.text = SingletonMono<MainCharacter>.instance.GetUpgradeCritPrice().ToDisplayString();

            var accuracyLv = SingletonMono<MainCharacter>.instance.GetAccuracyLv();
            MCAccuracy.LevelText.text = string.Format("Lv {0}", accuracyLv.ToString());
            MCAccuracy.ProgressImage.fillAmount = (accuracyLv % LevelThreshold) / LevelThreshold;
            // Accuracy is written with plain ToString and no surrounding label text, unlike the
            // other descriptions.
            MCAccuracy.DescriptionText.text = SingletonMono<MainCharacter>.instance.GetAccuracy().ToString();
            MCAccuracy.PriceText.text = SingletonMono<MainCharacter>.instance.GetAccuracyUpgradePrice().ToDisplayString();

            // At accuracy 1 or more the upgrade button is hidden. Nothing in this class shows it
            // again.
            if (SingletonMono<MainCharacter>.instance.GetAccuracy() >= 1)
            {
                MCAccuracy.UpgradeButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Same layout as UpdateMCUI, applied to the five cat items, each described as added score
        /// per second. The local variable names follow the labels set in InitUI rather than the
        /// field names.
        /// </summary>
        public void UpdateCatUI()
        {
            var hatLv = SingletonMono<Cat>.instance.GetHeadwearLv();
            Headwear.LevelText.text = string.Format("Lv {0}", hatLv.ToString());
            Headwear.ProgressImage.fillAmount = (hatLv % LevelThreshold) / LevelThreshold;
            Headwear.DescriptionText.text = string.Format("+{0} score per second\nfrom dog",
                                                              SingletonMono<Cat>.instance.GetHeadwearDamage().ToDisplayString());
            Headwear.PriceText.text = SingletonMono<Cat>.instance.GetHeadwearUpgradePrice().ToDisplayString();

            var weaponLv = SingletonMono<Cat>.instance.GetFaceLv();
            Face.LevelText.text = string.Format("Lv {0}", weaponLv.ToString());
            Face.ProgressImage.fillAmount = (weaponLv % LevelThreshold) / LevelThreshold;
            Face.DescriptionText.text = string.Format("+{0} score per second\nfrom dog",
                                                              SingletonMono<Cat>.instance.GetFaceDamage().ToDisplayString());
            Face.PriceText.text = SingletonMono<Cat>.instance.GetFaceUpgradePrice().ToDisplayString();

            var cigarLv = SingletonMono<Cat>.instance.GetAccessoriesLv();
            Accessories.LevelText.text = string.Format("Lv {0}", cigarLv.ToString());
            Accessories.ProgressImage.fillAmount = (cigarLv % LevelThreshold) / LevelThreshold;
            Accessories.DescriptionText.text = string.Format("+{0} score per second\nfrom dog",
                                                                 SingletonMono<Cat>.instance.GetAccessoriesDamage().ToDisplayString());
            Accessories.PriceText.text = SingletonMono<Cat>.instance.GetAccessoriesUpgradePrice().ToDisplayString();

            var sunglassesLv = SingletonMono<Cat>.instance.GetOuterwearLv();
            Outerwear.LevelText.text = string.Format("Lv {0}", sunglassesLv.ToString());
            Outerwear.ProgressImage.fillAmount = (sunglassesLv % LevelThreshold) / LevelThreshold;
            Outerwear.DescriptionText.text = string.Format("+{0} score per second\nfrom dog",
                                                               SingletonMono<Cat>.instance.GetOuterwearDamage().ToDisplayString());
            Outerwear.PriceText.text = SingletonMono<Cat>.instance.GetOuterwearUpgradePrice().ToDisplayString();

            var NecklaceLv = SingletonMono<Cat>.instance.GetPantLv();
            Pant.LevelText.text = string.Format("Lv {0}", NecklaceLv.ToString());
            Pant.ProgressImage.fillAmount = (NecklaceLv % LevelThreshold) / LevelThreshold;
            Pant.DescriptionText.text = string.Format("+{0} score per second\nfrom dog",
                                                          SingletonMono<Cat>.instance.GetPantDamage().ToDisplayString());
            Pant.PriceText.text = SingletonMono<Cat>.instance.GetPantUpgradePrice().ToDisplayString();
        }

        /// <summary>
        /// Enables an upgrade button only when current gold is at least its price. With gold 100
        /// and price 120 the button stays disabled; at exactly 120 it is enabled. Gold is read
        /// again for each button rather than stored once.
        /// </summary>
        void OnGoldChange()
        {
            MCDamage.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<MainCharacter>.instance.GetUpgradeDamagePrice();
            MCFactor.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<MainCharacter>.instance.GetUpgradeDamageFactorPrice();
            MCCritical.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<MainCharacter>.instance.GetUpgradeCritPrice();
            // The accuracy button's state is still set here even after UpdateMCUI has hidden it.
            MCAccuracy.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<MainCharacter>.instance.GetAccuracyUpgradePrice();

            // The cat items use the Cat singleton's prices, checked against the same gold total as
            // the stats above.
            Headwear.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<Cat>.instance.GetHeadwearUpgradePrice();
            Face.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<Cat>.instance.GetFaceUpgradePrice();
            Accessories.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<Cat>.instance.GetAccessoriesUpgradePrice();
            Outerwear.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<Cat>.instance.GetOuterwearUpgradePrice();
            Pant.UpgradeButton.interactable = Singleton<GameData>.instance.GetCurrentGold() >= SingletonMono<Cat>.instance.GetPantUpgradePrice();
        }
    }
}
