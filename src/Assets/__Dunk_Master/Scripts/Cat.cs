/*
 * Runs an idle helper character that spends gold to level five equipment parts, sums their damage
 * and shoots balls at the current target on a timer. Per-part levels live in a saved CatSaveData
 * object; CalculateStat rebuilds each part's damage and price from those levels, and each Upgrade
 * method then changes the same values one level at a time, so both paths must give the same
 * numbers. Update counts down to an attack and plays the shoot animation, and a Spine "Shoot"
 * event on that animation spawns the ball. Every 50 levels of a part, a Spine attachment on the
 * skeleton changes. SetData must run before Init, and Awake must run before Init.
 */
using DG.Tweening;
using System;
using AFramework;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace DunkMaster
{
    /// <summary>
    /// Singleton component that is also registered with the save system under the key "cat".
    /// </summary>
    public class Cat : SingletonMono<Cat>, ISaveData
    {
        /// <summary>
        /// Seconds between attacks once the first, random 1 to 2 second delay has passed.
        /// </summary>
        public const float AttackRate = 2;

        /// <summary>
        /// Serialized with JsonUtility, so only these public int fields are saved; a missing save
        /// gives all levels 0.
        /// </summary>
        public class CatSaveData
        {
            public int SAVE_VERSION = 1;
            public int HeadwearLv;
            public int FaceLv;
            public int AccessoriesLv;
            public int OuterwearLv;
            public int PantLv;
        }

        /// <summary>
        /// Set only at the end of Init; until then Update does nothing, because the stats and the
        /// config are not yet loaded.
        /// </summary>
        private bool mInited;
        /// <summary>
        /// Countdown in seconds to the next attack, reduced by Time.deltaTime in Update.
        /// </summary>
        private float mNextAttackTime;

        #region part price-damage

        /// <summary>
        /// Damage and upgrade price for each part are cached here; they are not saved but rebuilt
        /// from the levels by CalculateStat and then changed in step by the matching Upgrade
        /// method.
        /// </summary>
        private BigInteger HeadwearDamage;
        private BigInteger HeadwearUpgradePrice;

        private BigInteger FaceDamage;
        private BigInteger FaceUpgradePrice;

        private BigInteger AccessoriesDamage;
        private BigInteger AccessoriesUpgradePrice;

        private BigInteger OuterwearDamage;
        private BigInteger OuterwearUpgradePrice;

        private BigInteger PantDamage;
        private BigInteger PantUpgradePrice;
        #endregion

        /// <summary>
        /// Holds the per-part levels; it is created by SetData and read by almost every method
        /// here, so SetData must run first.
        /// </summary>
        private CatSaveData mData;
        private CatConfig Config;
        /// <summary>
        /// Fetched in Awake and used by the sprite updates, the attack and the idle animation
        /// choice.
        /// </summary>
        private SkeletonAnimation mSkeletonAnimation;

        [SpineAnimation()] public string IdleAni;
        [SpineAnimation()] public string ShowGlassAnim;
        [SpineAnimation()] public string DanceAnim;

        /// <summary>
        /// The shoot animation must carry a Spine event named "Shoot"; the ball is created on that
        /// event, not when DealDamage starts the animation.
        /// </summary>
        [SpineAnimation()] public string ShootAni;

        [Header("Hat")]
        [SpineSlot()]
        public string HatSlot;
        [SpineAttachment()]
        public string[] HatAttachments;

        [Header("Weapon")]
        [SpineSlot()]
        public string WeaponSlot;
        [SpineAttachment()]
        public string[] WeaponAttachments;

        [Header("Cigar")]
        [SpineSlot()]
        public string CigarSlot;
        [SpineAttachment()]
        public string[] CigarAttachments;

        [Header("Sunglasses")]
        [SpineSlot()]
        public string SunglassesSlot;
        [SpineAttachment()]
        public string[] SunglassesAttachments;

        [Header("Necklace")]
        [SpineSlot()]
        public string NecklaceSlot;
        [SpineAttachment()]
        public string[] NecklaceAttachments;

        /// <summary>
        /// Indexed with the Face level, not with a ball level, in GetCurrentWeaponSprite.
        /// </summary>
        [Header("Ball Sprites")]
        public Sprite[] BallSprites;

        /// <summary>
        /// Number of levels in one damage section; each section uses its own per-level increment
        /// from the config.
        /// </summary>
        public static int sLevelSection = 25;

        /// <summary>
        /// Attachments change every LevelSectionForSkin * sLevelSection levels, which is 50 with
        /// the current values.
        /// </summary>
        public const int LevelSectionForSkin = 2;

        #region part damage+price
        /// <summary>
        /// Sum of the five cached part damages times the artifact idle-damage multiplier; it is 0
        /// while all parts are at level 0, and Update then never attacks.
        /// </summary>
        public BigInteger GetDamage()
        {
            return (GetHeadwearDamage() + GetFaceDamage() + GetAccessoriesDamage() + GetOuterwearDamage() + GetPantDamage()) * Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xIdleDamage);
        }

        public BigInteger GetHeadwearDamage()
        {
            return HeadwearDamage;
        }

        /// <summary>
        /// The stored price keeps growing with each level; the artifact upgrade-reduce multiplier
        /// divides it only when it is read, so this value is both the shown price and the price
        /// charged.
        /// </summary>
        public BigInteger GetHeadwearUpgradePrice()
        {
            return HeadwearUpgradePrice / Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetHeadwearLv()
        {
            return mData.HeadwearLv;
        }

        /// <summary>
        /// Buys one Headwear level if the player has enough gold; otherwise it returns and nothing
        /// changes. The four other Upgrade methods follow the same steps for their own part.
        /// </summary>
        public void UpgradeHeadwear()
        {
            // Price is read before the stored price grows, so the player pays the price shown for
            // the current level.
            BigInteger price = GetHeadwearUpgradePrice();
            if (Singleton<GameData>.instance.GetCurrentGold() < price)
            {
                return;
            }

            // Matches CalculateStat, which sets the price to PriceBase * 1.1^level; after this
            // step the stored price belongs to the next level.
            HeadwearUpgradePrice *= 1.1f;

            // Section of the level before the upgrade; it is compared with the section after the
            // upgrade to find when a section boundary is crossed.
            int currentSection = (mData.HeadwearLv / sLevelSection);

            // Uses the level before the increment. At level 0 this gives -1 / 25, which is 0 in
            // C#, but that branch takes the base damage anyway. At level 25 it gives 24 / 25 = 0,
            // so inc[0] is used; at level 26 it gives 1, so inc[1] is used.
            int damageSection = (mData.HeadwearLv - 1) / sLevelSection;
            // The first purchase (level 0 to 1) grants the base damage; each later one adds the
            // increment of its section, with indices past the array end using the last entry.
            // Example: levels 1 to 25 each add inc[0], so level 26 has base + 25*inc[0], the same
            // as CalculateStat gives.
            HeadwearDamage = mData.HeadwearLv == 0 ? Config.HeadwearDamageBase : HeadwearDamage + Config.HeadwearDamageIncrementPerLv[damageSection >= Config.HeadwearDamageIncrementPerLv.Length ? Config.HeadwearDamageIncrementPerLv.Length - 1 : damageSection];

            // Level is raised only after damage is computed from the old level; changing this
            // order would shift every increment by one section.
            ++mData.HeadwearLv;
            Singleton<GameData>.instance.UseGold(price);

            // Differs from currentSection only when the new level is a multiple of 25, such as 24
            // to 25.
            int nextSection = (mData.HeadwearLv / sLevelSection);

            // The sprite update also runs at 25, 75 and so on, but the attachment index Lv / 50
            // stays the same there, so the visible attachment changes only at multiples of 50.
            if (currentSection != nextSection)
            {
                UpdateHatSprite();

                // Effect is spawned just when the new level is a multiple of 50, which is when the
                // attachment index actually moves on.
                if (mData.HeadwearLv % (LevelSectionForSkin * sLevelSection) == 0)
                    SingletonMono<GameManager>.instance.SpawnSkinChangeEffect(transform.position + new Vector3(0, 0.44f, 0));
            }


            // Each successful upgrade of any part counts once toward the same character-upgrade
            // achievement.
            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }
        #endregion

        #region part face
        public BigInteger GetFaceDamage()
        {
            return FaceDamage;
        }

        public BigInteger GetFaceUpgradePrice()
        {
            return FaceUpgradePrice / Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetFaceLv()
        {
            return mData.FaceLv;
        }

        /// <summary>
        /// Same steps as UpgradeHeadwear, but crossing a section updates the weapon attachment,
        /// which is driven by the Face level.
        /// </summary>
        public void UpgradeFace()
        {
            BigInteger price = GetFaceUpgradePrice();
            if (Singleton<GameData>.instance.GetCurrentGold() < price)
            {
                return;
            }

            FaceUpgradePrice *= 1.1f;

            int currentSection = (mData.FaceLv / sLevelSection);
            int damageSection = (mData.FaceLv - 1) / sLevelSection;
            FaceDamage = mData.FaceLv == 0 ? Config.FaceDamageBase : FaceDamage + Config.FaceDamageIncrementPerLv[damageSection >= Config.FaceDamageIncrementPerLv.Length ? Config.FaceDamageIncrementPerLv.Length - 1 : damageSection];

            ++mData.FaceLv;
            Singleton<GameData>.instance.UseGold(price);

            int nextSection = (mData.FaceLv / sLevelSection);

            if (currentSection != nextSection)
            {
                UpdateWeaponSprite();

                if (mData.FaceLv % (LevelSectionForSkin * sLevelSection) == 0)
                    SingletonMono<GameManager>.instance.SpawnSkinChangeEffect(transform.position + new Vector3(0, 0.44f, 0));
            }

            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }
        #endregion

        #region part accessory
        public BigInteger GetAccessoriesDamage()
        {
            return AccessoriesDamage;
        }

        public BigInteger GetAccessoriesUpgradePrice()
        {
            return AccessoriesUpgradePrice / Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetAccessoriesLv()
        {
            return mData.AccessoriesLv;
        }

        /// <summary>
        /// Same steps as UpgradeHeadwear; the Accessories level drives the cigar attachment.
        /// </summary>
        public void UpgradeAccessories()
        {
            BigInteger price = GetAccessoriesUpgradePrice();
            if (Singleton<GameData>.instance.GetCurrentGold() < price)
            {
                return;
            }

            AccessoriesUpgradePrice *= 1.1f;

            int currentSection = (mData.AccessoriesLv / sLevelSection);
            int damageSection = (mData.AccessoriesLv - 1) / sLevelSection;
            AccessoriesDamage = mData.AccessoriesLv == 0 ? Config.AccessoriesDamageBase : AccessoriesDamage + Config.AccessoriesDamageIncrementPerLv[damageSection >= Config.AccessoriesDamageIncrementPerLv.Length ? Config.AccessoriesDamageIncrementPerLv.Length - 1 : damageSection];

            ++mData.AccessoriesLv;
            Singleton<GameData>.instance.UseGold(price);

            int nextSection = (mData.AccessoriesLv / sLevelSection);
            if (currentSection != nextSection)
            {
                UpdateCigarSprite();
                if (mData.AccessoriesLv % (LevelSectionForSkin * sLevelSection) == 0)
                {
                    SingletonMono<GameManager>.instance.SpawnSkinChangeEffect(transform.position + new Vector3(0, 0.44f, 0));
                }
            }

            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }
        #endregion

        #region part body
        public BigInteger GetOuterwearDamage()
        {
            return OuterwearDamage;
        }

        public BigInteger GetOuterwearUpgradePrice()
        {
            return OuterwearUpgradePrice / Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetOuterwearLv()
        {
            return mData.OuterwearLv;
        }

        /// <summary>
        /// Same steps as UpgradeHeadwear; the Outerwear level drives the sunglasses attachment.
        /// </summary>
        public void UpgradeOuterwear()
        {
            BigInteger price = GetOuterwearUpgradePrice();
            if (Singleton<GameData>.instance.GetCurrentGold() < price)
            {
                return;
            }

            OuterwearUpgradePrice *= 1.1f;

            int currentSection = (mData.OuterwearLv / sLevelSection);
            int damageSection = (mData.OuterwearLv - 1) / sLevelSection;
            OuterwearDamage = mData.OuterwearLv == 0 ? Config.OuterwearDamageBase : OuterwearDamage + Config.OuterwearDamageIncrementPerLv[damageSection >= Config.OuterwearDamageIncrementPerLv.Length ? Config.OuterwearDamageIncrementPerLv.Length - 1 : damageSection];

            ++mData.OuterwearLv;
            Singleton<GameData>.instance.UseGold(price);

            int nextSection = (mData.OuterwearLv / sLevelSection);

            if (currentSection != nextSection)
            {
                UpdateSunglassesSprite();
                if (mData.OuterwearLv % (LevelSectionForSkin * sLevelSection) == 0)
                {
                    SingletonMono<GameManager>.instance.SpawnSkinChangeEffect(transform.position + new Vector3(0, 0.44f, 0));
                }
            }

            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }
        #endregion

        #region part Pant
        public BigInteger GetPantDamage()
        {
            return PantDamage;
        }

        public BigInteger GetPantUpgradePrice()
        {
            return PantUpgradePrice / Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetPantLv()
        {
            return mData.PantLv;
        }

        /// <summary>
        /// Same steps as UpgradeHeadwear; the Pant level drives the necklace attachment.
        /// </summary>
        public void UpgradePant()
        {
            BigInteger price = GetPantUpgradePrice();
            if (Singleton<GameData>.instance.GetCurrentGold() < price)
            {
                return;
            }

            PantUpgradePrice *= 1.1f;

            int currentSection = (mData.PantLv / sLevelSection);
            int damageSection = (mData.PantLv - 1) / sLevelSection;
            PantDamage = mData.PantLv == 0 ? Config.PantDamageBase : PantDamage + Config.PantDamageIncrementPerLv[damageSection >= Config.PantDamageIncrementPerLv.Length ? Config.PantDamageIncrementPerLv.Length - 1 : damageSection];

            ++mData.PantLv;
            Singleton<GameData>.instance.UseGold(price);

            int nextSection = (mData.PantLv / sLevelSection);

            if (currentSection != nextSection)
            {
                UpdateNecklaceSprite();
                if (mData.PantLv % (LevelSectionForSkin * sLevelSection) == 0)
                {
                    SingletonMono<GameManager>.instance.SpawnSkinChangeEffect(transform.position + new Vector3(0, 0.44f, 0));
                }
            }

            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }
        #endregion


        #region Save Data

        /// <summary>
        /// Returns the live mData object, so whatever the save system serializes holds the current
        /// levels.
        /// </summary>
        public object GetData()
        {
            return mData;
        }

        /// <summary>
        /// Registers this component as mandatory save data under the key "cat"; the save system
        /// then calls SetData and GetData.
        /// </summary>
        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("cat", this);
        }

        /// <summary>
        /// Empty or null input gives a fresh CatSaveData with every level 0; otherwise the JSON
        /// fields replace the defaults.
        /// </summary>
        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
                mData = new CatSaveData();
            else
                mData = JsonUtility.FromJson<CatSaveData>(data);
        }
        #endregion

        #region Init
        /// <summary>
        /// Needs mData from SetData and mSkeletonAnimation from Awake; the config must load before
        /// CalculateStat, which reads its base values and increments.
        /// </summary>
        public void Init()
        {
            Config = Resources.Load<CatConfig>("Config/CatConfig");

            // Rebuilds all cached damages and prices from the saved levels before any Upgrade
            // method changes them incrementally.
            CalculateStat();

            // Selects each slot's attachment for the saved levels, since attachments are chosen
            // only here, on prestige and when a section boundary is crossed.
            UpdateHatSprite();
            UpdateWeaponSprite();
            UpdateCigarSprite();
            UpdateSunglassesSprite();
            UpdateNecklaceSprite();

            // Subscriptions are added on each call and never removed here, so Init is meant to run
            // once.
            SingletonMono<LevelManager>.instance.EventOnDirectionChange += OnDirectionChange;
            Singleton<ArtifactManager>.instance.EventOnPrestige += DoPrestige;
            // Called once now so position and facing match the current direction before any change
            // event arrives.
            OnDirectionChange();

            // First attack comes after 1 to 2 seconds; later attacks use the fixed AttackRate.
            mNextAttackTime = UnityEngine.Random.Range(1f, 2f);

            mInited = true;
        }

        /// <summary>
        /// On prestige every part returns to level 0, so CalculateStat resets prices to their bases
        /// and damages to 0, and the attachments go back to index 0.
        /// </summary>
        private void DoPrestige()
        {
            mData.HeadwearLv = mData.FaceLv = mData.AccessoriesLv = mData.OuterwearLv = mData.PantLv = 0;
            CalculateStat();
            UpdateHatSprite();
            UpdateWeaponSprite();
            UpdateCigarSprite();
            UpdateSunglassesSprite();
            UpdateNecklaceSprite();
        }

        /// <summary>
        /// Closed-form version of the Upgrade steps. For level L it takes price = PriceBase * 1.1^L
        /// and damage = base + 25 * inc[i] for each full section i, plus the remaining levels times
        /// the increment of the current section. Level 0 gives damage 0 and the base price.
        /// </summary>
        private void CalculateStat()
        {
            #region mũ
            if (mData.HeadwearLv == 0)
            {
                HeadwearDamage = 0;
                HeadwearUpgradePrice = Config.HeadwearPriceBase;
            }
            else
            {
                // The 1.1 factor must stay the same as the *= 1.1f step in UpgradeHeadwear, or
                // prices after loading would differ from prices reached by upgrading.
                HeadwearUpgradePrice = (Config.HeadwearPriceBase * BigInteger.Pow(1.1f, mData.HeadwearLv));

                // Level 1 has only the base damage, so increments are counted from level 1.
                // Example: L = 27 gives deltaLv 26, section 1 and 1 extra level, so damage = base
                // + 25*inc[0] + inc[1].
                int deltaLv = mData.HeadwearLv - 1;
                int currentSection = deltaLv / sLevelSection;
                int currentDeltaLv = deltaLv % sLevelSection;

                HeadwearDamage = Config.HeadwearDamageBase;
                // Each full section adds 25 levels of its own increment; section indices past the
                // array end reuse the last entry, as in UpgradeHeadwear.
                for (int i = 0; i < currentSection; ++i)
                {
                    HeadwearDamage += sLevelSection * Config.HeadwearDamageIncrementPerLv[i >= Config.HeadwearDamageIncrementPerLv.Length ? Config.HeadwearDamageIncrementPerLv.Length - 1 : i];
                }

                // Adds the levels inside the section that is not yet full, using that section's
                // increment.
                HeadwearDamage += currentDeltaLv * Config.HeadwearDamageIncrementPerLv[currentSection >= Config.HeadwearDamageIncrementPerLv.Length ? Config.HeadwearDamageIncrementPerLv.Length - 1 : currentSection];
            }
            #endregion

            #region vũ khí

            if (mData.FaceLv == 0)
            {
                FaceDamage = 0;
                FaceUpgradePrice = Config.FacePriceBase;
            }
            else
            {
                FaceUpgradePrice = (Config.FacePriceBase * BigInteger.Pow(1.1f, mData.FaceLv));

                int deltaLv = mData.FaceLv - 1;
                int currentSection = deltaLv / sLevelSection;
                int currentDeltaLv = deltaLv % sLevelSection;

                FaceDamage = Config.FaceDamageBase;
                for (int i = 0; i < currentSection; ++i)
                {
                    FaceDamage += sLevelSection * Config.FaceDamageIncrementPerLv[i >= Config.FaceDamageIncrementPerLv.Length ? Config.FaceDamageIncrementPerLv.Length - 1 : i];
                }

                FaceDamage += currentDeltaLv * Config.FaceDamageIncrementPerLv[currentSection >= Config.FaceDamageIncrementPerLv.Length ? Config.FaceDamageIncrementPerLv.Length - 1 : currentSection];
            }
            #endregion

            #region Ngậm trong miệng

            if (mData.AccessoriesLv == 0)
            {
                AccessoriesDamage = 0;
                AccessoriesUpgradePrice = Config.AccessoriesPriceBase;
            }
            else
            {
                AccessoriesUpgradePrice = (Config.AccessoriesPriceBase * BigInteger.Pow(1.1f, mData.AccessoriesLv));

                int deltaLv = mData.AccessoriesLv - 1;
                int currentSection = deltaLv / sLevelSection;
                int currentDeltaLv = deltaLv % sLevelSection;

                AccessoriesDamage = Config.AccessoriesDamageBase;
                for (int i = 0; i < currentSection; ++i)
                {
                    AccessoriesDamage += sLevelSection * Config.AccessoriesDamageIncrementPerLv[i >= Config.AccessoriesDamageIncrementPerLv.Length ? Config.AccessoriesDamageIncrementPerLv.Length - 1 : i];
                }

                AccessoriesDamage += currentDeltaLv * Config.AccessoriesDamageIncrementPerLv[currentSection >= Config.AccessoriesDamageIncrementPerLv.Length ? Config.AccessoriesDamageIncrementPerLv.Length - 1 : currentSection];
            }
            #endregion

            #region Áo

            if (mData.OuterwearLv == 0)
            {
                OuterwearDamage = 0;
                OuterwearUpgradePrice = Config.OuterwearPriceBase;
            }
            else
            {
                OuterwearUpgradePrice = (Config.OuterwearPriceBase * BigInteger.Pow(1.1f, mData.OuterwearLv));

                int deltaLv = mData.OuterwearLv - 1;
                int currentSection = deltaLv / sLevelSection;
                int currentDeltaLv = deltaLv % sLevelSection;

                OuterwearDamage = Config.OuterwearDamageBase;
                for (int i = 0; i < currentSection; ++i)
                {
                    OuterwearDamage += sLevelSection * Config.OuterwearDamageIncrementPerLv[i >= Config.OuterwearDamageIncrementPerLv.Length ? Config.OuterwearDamageIncrementPerLv.Length - 1 : i];
                }

                OuterwearDamage += currentDeltaLv * Config.OuterwearDamageIncrementPerLv[currentSection >= Config.OuterwearDamageIncrementPerLv.Length ? Config.OuterwearDamageIncrementPerLv.Length - 1 : currentSection];
            }
            #endregion

            #region Quần
            if (mData.PantLv == 0)
            {
                PantDamage = 0;
                PantUpgradePrice = Config.PantPriceBase;
            }
            else
            {
                PantUpgradePrice = (Config.PantPriceBase * BigInteger.Pow(1.1f, mData.PantLv));

                int deltaLv = mData.PantLv - 1;
                int currentSection = deltaLv / sLevelSection;
                int currentDeltaLv = deltaLv % sLevelSection;

                PantDamage = Config.PantDamageBase;
                for (int i = 0; i < currentSection; ++i)
                {
                    PantDamage += sLevelSection * Config.PantDamageIncrementPerLv[i >= Config.PantDamageIncrementPerLv.Length ? Config.PantDamageIncrementPerLv.Length - 1 : i];
                }

                PantDamage += currentDeltaLv * Config.PantDamageIncrementPerLv[currentSection >= Config.PantDamageIncrementPerLv.Length ? Config.PantDamageIncrementPerLv.Length - 1 : currentSection];
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Attack timer; it waits for Init, for damage above 0, for a target from LevelManager and
        /// for no action pause.
        /// </summary>
        private void Update ()
        {
            if (!mInited)
            {
                return;
            }
            
            // All parts at level 0 give damage 0, so the cat stays idle until the first purchase.
            if (GetDamage() <= 0)
                return;

            if (SingletonMono<LevelManager>.instance.GetTarget() == null)
                return;

            if (SingletonMono<GameManager>.instance.IsPauseAction)
            {
                return;
            }

            // The countdown does not advance while any check above returns early, so a pause
            // delays the next attack instead of skipping it.
            mNextAttackTime -= Time.deltaTime;
            if (mNextAttackTime <= 0)
            {
                mNextAttackTime = AttackRate;
                DealDamage();
            }
        }

        /// <summary>
        /// Starts the shoot animation on track 0 only; the ball and its damage are created later by
        /// the "Shoot" event handler set in Start.
        /// </summary>
        public void DealDamage()
        {
            mSkeletonAnimation.state.SetAnimation(0, ShootAni, false);
        }

        /// <summary>
        /// Places the cat on the side opposite the direction and flips its facing. With
        /// CurrentDirection 1, x becomes -|x| and scale.x stays positive; with -1 both are
        /// mirrored.
        /// </summary>
        private void OnDirectionChange()
        {
            Vector3 posUpdate = transform.localPosition;
            posUpdate.x = -Mathf.Abs(posUpdate.x) * SingletonMono<LevelManager>.instance.CurrentDirection;
            transform.localPosition = posUpdate;

            Vector3 scaleUpdate = transform.localScale;
            scaleUpdate.x = Mathf.Abs(scaleUpdate.x) * SingletonMono<LevelManager>.instance.CurrentDirection;
            transform.localScale = scaleUpdate;
        }

        private void Awake()
        {
            // Cached here because Init, which may run before Start, already uses the skeleton for
            // attachments.
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();
        }

        void Start()
        {
            // When any animation on the skeleton completes, the next one is chosen at random; this
            // includes the shoot animation, so the cat goes back to idling after each attack.
            mSkeletonAnimation.state.Complete += delegate (Spine.TrackEntry entry)
            {
                RandomIdleAnim();
            };
            // Spawns the ball only when the "Shoot" event fires inside the shoot animation, so
            // other animations that carry an event of that name do not fire.
            mSkeletonAnimation.state.Event += delegate (Spine.TrackEntry entry, Spine.Event e)
            {
                // The ball starts 0.2 units toward the facing side and 0.1 units up.
                if (e.Data.Name == "Shoot" && entry.Animation.Name == ShootAni)
                {
                    int side = SingletonMono<LevelManager>.instance.CurrentDirection;

                    PetBall ball = PetBall.CreateObject();
                    ball.transform.position = transform.position + new Vector3(side * 0.2f, 0.1f, 0);
                    ball.MyBody2D.velocity = Vector3.zero;
                    // Horizontal force is side * (75 to 94), since the int Random.Range excludes
                    // 10, plus a fixed upward force of 750 and a random spin from -20 to 19.
                    ball.MyBody2D.AddForce(new Vector2(side * (85 + UnityEngine.Random.Range(-10, 10)), 750));
                    ball.MyBody2D.AddTorque(UnityEngine.Random.Range(-20, 20));

                    ball.DamageHolder = new Damage();
                    // Each ball carries twice GetDamage() at the moment of the event, so upgrades
                    // bought during the shoot animation count for this ball; an active
                    // DoubleDamage booster multiplies it further.
                    ball.DamageHolder.DamageValue = GetDamage() * 2;

                    if (SingletonMono<BoosterManager>.instance.IsBoosterActived(ActionBoosterType.DoubleDamage))
                    {
                        ball.DamageHolder.DamageValue *= SingletonMono<BoosterManager>.instance.BoosterModifier(ActionBoosterType.DoubleDamage);
                    }
                }
            };
        }

        void RandomIdleAnim()
        {
            // Above medium rage the cat always dances, and no random choice is made.
            if (SingletonMono<GameManager>.instance.RageValue > RageType.Medium)
            {
                mSkeletonAnimation.state.SetAnimation(0, DanceAnim, false);
                return;
            }

            // Random.Range(0, 100) gives 0 to 99, so values 91 to 99 pick the glasses animation, 9
            // times in 100.
            if (UnityEngine.Random.Range(0, 100) > 90)
            {
                mSkeletonAnimation.state.SetAnimation(0, ShowGlassAnim, false);
            }
            else
            {
                mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);
            }
        }

        /// <summary>
        /// Attachment index is the Headwear level / 50, wrapped around the array length, so after
        /// the last attachment the first returns; an empty array would fail on the modulo.
        /// </summary>
        void UpdateHatSprite()
        {
            // Example: level 49 gives index 0 and level 50 gives index 1.
            int skinIdx = mData.HeadwearLv / (LevelSectionForSkin * sLevelSection);

            skinIdx %= HatAttachments.Length;

            mSkeletonAnimation.skeleton.SetAttachment(HatSlot, HatAttachments[skinIdx]);
        }

        void UpdateWeaponSprite()
        {
            int skinIdx = mData.FaceLv / (LevelSectionForSkin * sLevelSection);

            skinIdx %= WeaponAttachments.Length;

            mSkeletonAnimation.skeleton.SetAttachment(WeaponSlot, WeaponAttachments[skinIdx]);
        }

        void UpdateCigarSprite()
        {
            int skinIdx = mData.AccessoriesLv / (LevelSectionForSkin * sLevelSection);

            skinIdx %= CigarAttachments.Length;

            mSkeletonAnimation.skeleton.SetAttachment(CigarSlot, CigarAttachments[skinIdx]);
        }

        void UpdateSunglassesSprite()
        {
            int skinIdx = mData.OuterwearLv / (LevelSectionForSkin * sLevelSection);

            skinIdx %= SunglassesAttachments.Length;

            mSkeletonAnimation.skeleton.SetAttachment(SunglassesSlot, SunglassesAttachments[skinIdx]);
        }

        void UpdateNecklaceSprite()
        {
            int skinIdx = mData.PantLv / (LevelSectionForSkin * sLevelSection);

            skinIdx %= NecklaceAttachments.Length;

            mSkeletonAnimation.skeleton.SetAttachment(NecklaceSlot, NecklaceAttachments[skinIdx]);
        }

        /// <summary>
        /// Uses the same Face level / 50 index as the weapon attachment, wrapped around
        /// BallSprites, so the ball sprite changes at the same levels as the weapon.
        /// </summary>
        public Sprite GetCurrentWeaponSprite()
        {
            int idx = mData.FaceLv / (LevelSectionForSkin * sLevelSection);
            idx %= BallSprites.Length;
            return BallSprites[idx];
        }
    }
}
