/*
 * Drives the player character: it keeps four upgradeable stats (damage, damage factor, crit and
 * accuracy), turns taps and boosters into thrown balls that carry damage, and plays Spine
 * animations for shooting, auto-tapping, dunking and winning. Only the level numbers in the JSON
 * save object persist. CalculateStat rebuilds every derived stat and price from those levels after
 * loading and on prestige, while each Upgrade method changes the same fields one step at a time.
 * Init needs SetData to have filled mData and Start to have fetched the SkeletonAnimation, and
 * Update does nothing until Init has run. The Spine callbacks set up in Start chain the animation
 * states and spawn balls at the Shoot and Dunk events.
 */
using System;

using UnityEngine;

using DG.Tweening;

using AFramework;

using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;

namespace DunkMaster {
    /// <summary>
    /// A singleton MonoBehaviour that also takes part in saving through ISaveData. Only the levels
    /// in MCSaveData are saved; everything else here is recomputed from them and from MCConfig.
    /// </summary>
    public class MainCharacter : SingletonMono<MainCharacter>, ISaveData
    {
        /// <summary>
        /// Derived stats and undiscounted upgrade prices. CalculateStat fills them from the saved
        /// levels, and the matching Upgrade method then changes them in place, so both paths must
        /// give the same numbers for a given level.
        /// </summary>
        private BigInteger CurrentDamage;
        private BigInteger DamagePrice;


        private float CurrentDamageFactor;
        private BigInteger DamageFactorPrice;

        private float CritChance;
        private float CritDamageMin;
        private float CritDamageMax;
        private BigInteger CritUpgradePrice;

        private float Accuracy;
        private BigInteger AccuracyUpgradePrice;

        /// <summary>
        /// Number of levels that share one increment tier. Levels 1 to 25 add the first per-level
        /// increment, 26 to 50 add the second, and so on; once the tiers run out, the last config
        /// entry is reused.
        /// </summary>
        public static int sLevelSection = 25;

        /// <summary>
        /// Damage multiplier indexed by the integer rage value. GetDamage indexes it directly, so
        /// the rage value must stay within 0 to 4.
        /// </summary>
        private static float[] RageMultiplier = new float[] { 1, 1.5f, 2, 3, 4 };
       

        /// <summary>
        /// Persisted state, serialised with JsonUtility, which needs public fields. When SetData
        /// receives an empty string, a fresh game gets these level-1 defaults.
        /// </summary>
        public class MCSaveData
        {
            public int SAVE_VERSION = 1;
            public int DamageLv = 1;

            public int FactorLv = 1;

            public int CritLv = 1;

            public int AccuracyLv = 1;
        }

        /// <summary>
        /// Null until SetData runs. CalculateStat and every level getter read it, so SetData has to
        /// come before Init.
        /// </summary>
        MCSaveData mData;

        MCConfig Config;

        bool mInited = false;

        /// <summary>
        /// Time built up since the last auto-tap ball or money-rain hit. Each one fires once its
        /// timer passes 0.1 seconds, and the timer then resets to zero.
        /// </summary>
        float mAutoTapTimer;
        float mMoneyRainTimer;

        /// <summary>
        /// Placement recorded in Init. OnDirectionChange mirrors from it, and SkillDunk moves
        /// relative to it.
        /// </summary>
        Vector3 mOriginPosition;
        Vector3 mOriginScale;

        SpriteRenderer mAura;

        /// <summary>
        /// mForceHoldFinger acts as a held finger for one frame and is cleared at the end of
        /// Update. mProlongHold counts down from 0.5 seconds after the last held frame, so auto-tap
        /// keeps running for half a second after release.
        /// </summary>
        bool mForceHoldFinger;
        float mProlongHold;

        /// <summary>
        /// mAutoFrame switches the auto-tap spawn point between two positions by its parity.
        /// forceVector keeps the last throw force chosen by SpawnRandomBall.
        /// </summary>
        int mAutoFrame;
        Vector2 forceVector;

        SkeletonAnimation mSkeletonAnimation;

        /// <summary>
        /// Animation names chosen in the inspector. DunkAni and WinAni hold several names, and one
        /// is picked at random each time.
        /// </summary>
        [SpineAnimation]
        public string IdleAni;
        [SpineAnimation]
        public string ShootAni;
        [SpineAnimation]
        public string AutoAni;
        [SpineAnimation]
        public string[] DunkAni;
        [SpineAnimation]
        public string[] WinAni;

        /// <summary>
        /// mIdleCounter counts finished idle loops for the automatic shot. mForceShoot queues one
        /// more shot when a tap arrives before the current shot has released its ball. mCanSkip is
        /// false from the start of the shoot animation until its Shoot event; during that window
        /// taps are queued instead of restarting the shot.
        /// </summary>
        int mIdleCounter;
        bool mForceShoot;
        bool mCanSkip = true;

        /// <summary>
        /// Multiplies base damage, the damage factor, the rage multiplier and the artifact
        /// tap-damage bonus, then rolls for a crit. Example: damage 100, factor 1.5, rage index 2
        /// (multiplier 2) and an artifact bonus of 1 give 300; a crit with a rolled crit damage of
        /// 3 makes it 900. Pass false to get a result without a crit, as money rain does.
        /// </summary>
        public Damage GetDamage(bool allowCrit = true)
        {
            Damage damage = new Damage();

            damage.DamageValue = GetCurrentDamage() * GetCurrentDamageFactor() * RageMultiplier[(int)GameManager.instance.RageValue]
                * ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xTapDamage);

            // Random.Range with floats includes both ends, so a chance of 1 always crits.
            // GetCritDamage rolls a fresh multiplier for every crit.
            if(allowCrit && UnityEngine.Random.Range(0f, 1f) <= GetCritChance())
            {
                damage.IsCrit = true;
                damage.DamageValue *= GetCritDamage();
            }

            return damage;
        }

        public BigInteger GetCurrentDamage()
        {
            return CurrentDamage;
        }

        /// <summary>
        /// The price that is shown and charged: the stored price divided by the artifact
        /// upgrade-reduction bonus. Example: a stored price of 1000 with a bonus of 2 costs 500.
        /// </summary>
        public BigInteger GetUpgradeDamagePrice()
        {
            return DamagePrice / ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetDamageLv()
        {
            return mData.DamageLv;
        }

        /// <summary>
        /// Does nothing when gold is short. Otherwise it raises the stored price by 10%, adds the
        /// increment for the tier the current level is in, and raises the level. Only then does it
        /// spend the price computed before the change. Example: at level 25 the section is 24/25 =
        /// 0, so the first increment is added and the level becomes 26; the next upgrade uses the
        /// second increment.
        /// </summary>
        public void UpgradeDamage()
        {
            BigInteger price = GetUpgradeDamagePrice();

            if (GameData.instance.GetCurrentGold() < price)
            {
                return;
            }

            // BigInteger here accepts a float factor. Repeated 10% steps match the Pow(1.1, level
            // - 1) used in CalculateStat.
            DamagePrice *= 1.1f;

            // The tier index comes from the level before the upgrade. Tiers past the end of the
            // table use the last increment.
            int section = (mData.DamageLv - 1) / sLevelSection;
            CurrentDamage += Config.DamageIncrementPerLv[section >= Config.DamageIncrementPerLv.Length ? Config.DamageIncrementPerLv.Length - 1 : section]; ;

            mData.DamageLv += 1;

            // Gold is spent after the stats change, using the price captured before the 10% raise.
            GameData.instance.UseGold(price);

            AchievementManager.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }

        public float GetCurrentDamageFactor()
        {
            return CurrentDamageFactor;
        }

        public BigInteger GetUpgradeDamageFactorPrice()
        {
            return DamageFactorPrice / ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        public int GetDamageFactorLv()
        {
            return mData.FactorLv;
        }

        /// <summary>
        /// Same flow as UpgradeDamage, applied to the float damage factor and its own increment
        /// table.
        /// </summary>
        public void UpgradeDamageFactor()
        {
            BigInteger price = GetUpgradeDamageFactorPrice();

            if (GameData.instance.GetCurrentGold() < price)
            {
                return;
            }

            DamageFactorPrice *= 1.1f;

            int section = (mData.FactorLv - 1) / sLevelSection;
            CurrentDamageFactor += Config.FactorIncrementPerLv[section >= Config.FactorIncrementPerLv.Length ? Config.FactorIncrementPerLv.Length - 1 : section];

            mData.FactorLv += 1;

            GameData.instance.UseGold(price);

            AchievementManager.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }

        public float GetCritChance()
        {
            return CritChance;
        }

        /// <summary>
        /// Rolls between the current minimum and maximum crit damage and scales the result by the
        /// artifact crit-damage bonus, so each call can return a different value. GetCritMin and
        /// GetCritMax give the bounds without rolling.
        /// </summary>
        public float GetCritDamage()
        {
            return UnityEngine.Random.Range(CritDamageMin, CritDamageMax) * ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xCritDamage);
        }

        public int GetCritLv()
        {
            return mData.CritLv;
        }

        public float GetCritMin()
        {
            return CritDamageMin;
        }

        public float GetCritMax()
        {
            return CritDamageMax;
        }

        public BigInteger GetUpgradeCritPrice()
        {
            return CritUpgradePrice / ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        /// <summary>
        /// Unlike the other upgrades, this raises the level first and recomputes the crit stats
        /// from the new level. It uses the same formulas as CalculateStat, so both paths agree. The
        /// price grows by 25% per level.
        /// </summary>
        public void UpgradeCrit()
        {
            BigInteger price = GetUpgradeCritPrice();

            if (GameData.instance.GetCurrentGold() < price)
            {
                return;
            }

            mData.CritLv += 1;

            // Integer division makes these values step up only at multiples of 25. Example: at
            // level 50 the minimum rises by 2 × 1.5 + 1 × 0.5 = 3.5 and the maximum by 2 × 2.5 =
            // 5. At level 100 the minimum rises by 7 and the maximum by 10 - 0.5 = 9.5.
            CritDamageMin = Config.BaseCritDamage[0] + (mData.CritLv / 25) * 1.5f + (mData.CritLv / 50) * 0.5f;
            CritDamageMax = Config.BaseCritDamage[1] + (mData.CritLv / 25) * 2.5f - (mData.CritLv / 100) * 0.5f;
            // Adds half a percent per level above 1 and subtracts ten percent for each full 25
            // levels. Example: level 24 gives (11.5 - 0)/100 = +0.115, and level 25 gives (12 -
            // 10)/100 = +0.02.
            CritChance = Config.BaseCritChance + (0.5f * (mData.CritLv - 1) - mData.CritLv / sLevelSection * 10) / 100f;

            CritUpgradePrice *= 1.25f;

            GameData.instance.UseGold(price);

            AchievementManager.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }

        public float GetAccuracy()
        {
            return Accuracy;
        }

        public int GetAccuracyLv()
        {
            return mData.AccuracyLv;
        }

        public BigInteger GetAccuracyUpgradePrice()
        {
            return AccuracyUpgradePrice / ArtifactManager.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xUpgradeReduce);
        }

        /// <summary>
        /// Raises accuracy by a fixed step per level and grows the price by 45%. The AccuracyMaxLv
        /// cap is applied in CalculateStat, not here.
        /// </summary>
        public void UpgradeAccuracy()
        {
            BigInteger price = GetAccuracyUpgradePrice();

            if (GameData.instance.GetCurrentGold() < price)
            {
                return;
            }

            Accuracy += Config.AccuracyIncrementPerLv;
            // Rounds to three decimals so that repeated float additions land on the same value
            // CalculateStat gets from a single multiplication.
            Accuracy = (float)Math.Round(Accuracy, 3);

            AccuracyUpgradePrice *= 1.45f;

            mData.AccuracyLv += 1;

            GameData.instance.UseGold(price);

            AchievementManager.instance.AchievementAdd(AchievementIndex.UpgradeCharacter, 1);
        }

        /// <summary>
        /// Subscribed to the artifact prestige event in Init. Resets every level to 1 and rebuilds
        /// stats and prices from the config base values.
        /// </summary>
        void DoPrestige()
        {
            mData.DamageLv = 1;
            mData.FactorLv = 1;
            mData.CritLv = 1;
            mData.AccuracyLv = 1;

            CalculateStat();
        }

        /// <summary>
        /// Returns the live save object, not a copy, so whatever levels are current when the save
        /// runs are the ones written.
        /// </summary>
        public object GetData()
        {
            return mData;
        }

        public void RegisterSaveData()
        {
            SaveGameManager.instance.RegisterMandatoryData("maincharacter", this);
        }

        /// <summary>
        /// A null or empty string yields fresh level-1 data; anything else is parsed as JSON. Stats
        /// are not recomputed here; that happens in Init.
        /// </summary>
        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                mData = new MCSaveData();
            }
            else
            {
                mData = JsonUtility.FromJson<MCSaveData>(data);
            }
        }

        public bool Inited
        {
            get
            {
                return mInited;
            }
        }

        /// <summary>
        /// Needs mData from SetData and mSkeletonAnimation from Start, because CalculateStat and
        /// OnDirectionChange use them. Loads the config asset from Resources, builds the stats and
        /// fills the character tab UI. It then subscribes to prestige and rage changes and records
        /// the placement used for mirroring and dunk movement. Only after all that does it set
        /// mInited, so Update starts working.
        /// </summary>
        public void Init()
        {
            Config = Resources.Load<MCConfig>("Config/MCConfig");

            CalculateStat();

            MainMenu.instance.MainCharacterTab.InitUI();

            // DoPrestige resets levels when artifacts prestige, and OnRageChanged updates the aura
            // opacity.
            ArtifactManager.instance.EventOnPrestige += DoPrestige;
            GameManager.instance.EventOnRageChanged += OnRageChanged;

            mOriginPosition = transform.localPosition;
            mOriginScale = transform.localScale;

            OnDirectionChange();

            // Must be found before the OnRageChanged call below, which writes its colour. The
            // child object must be named Aura.
            mAura = transform.Find("Aura").GetComponent<SpriteRenderer>();

            // Sets the starting aura opacity.
            OnRageChanged(RageType.None);

            mInited = true;
        }

        /// <summary>
        /// Rebuilds every derived stat and price in closed form from the saved levels, so loading
        /// or prestige does not have to replay upgrades one by one. At level 1 each stat takes the
        /// config base values directly.
        /// </summary>
        private void CalculateStat()
        {
            //Damage
            if(mData.DamageLv == 1)
            {
                CurrentDamage = Config.BaseDamage;
                DamagePrice = Config.BaseUpgradeDamagePrice;
            }
            else
            {
                // Gives the same result as applying the 10% step once per earlier upgrade: level n
                // costs base × 1.1^(n - 1).
                DamagePrice = Config.BaseUpgradeDamagePrice * BigInteger.Pow(1.1f, mData.DamageLv - 1);

                // Sums the full tiers, then the partial one. Example at level 30: section = 29/25
                // = 1 and sectionValue = 4, so damage = base + 25 × increment[0] + 4 ×
                // increment[1]. That equals 29 single upgrades through UpgradeDamage.
                int section = (mData.DamageLv - 1) / sLevelSection;
                int sectionValue = (mData.DamageLv - 1) % sLevelSection;

                CurrentDamage = Config.BaseDamage;

                for (int i = 0; i < section; i++)
                {
                    // Indexes past the end of the increment table fall back to its last entry, as
                    // in UpgradeDamage.
                    CurrentDamage += sLevelSection * Config.DamageIncrementPerLv[i >= Config.DamageIncrementPerLv.Length ? Config.DamageIncrementPerLv.Length - 1 : i];
                }

                CurrentDamage += sectionValue * Config.DamageIncrementPerLv[section >= Config.DamageIncrementPerLv.Length ? Config.DamageIncrementPerLv.Length - 1 : section];
            }

            //Factor
            if(mData.FactorLv == 1)
            {
                CurrentDamageFactor = Config.BaseFactor;
                DamageFactorPrice = Config.BaseUpgradeFactorPrice;
            }
            else
            {
                // Mirrors the damage block for the float factor and its own increment table.
                DamageFactorPrice = Config.BaseUpgradeFactorPrice * BigInteger.Pow(1.1f, mData.FactorLv - 1);

                int section = (mData.FactorLv - 1) / sLevelSection;
                int sectionValue = (mData.FactorLv - 1) % sLevelSection;

                CurrentDamageFactor = Config.BaseFactor;

                for (int i = 0; i < section; i++)
                {
                    CurrentDamageFactor += (sLevelSection) * Config.FactorIncrementPerLv[i >= Config.FactorIncrementPerLv.Length ? Config.FactorIncrementPerLv.Length - 1 : i];
                }
                
                CurrentDamageFactor += sectionValue * Config.FactorIncrementPerLv[section >= Config.FactorIncrementPerLv.Length ? Config.FactorIncrementPerLv.Length - 1 : section];
            }

            //Crit
            if(mData.CritLv == 1)
            {
                CritChance = Config.BaseCritChance;
                CritDamageMin = Config.BaseCritDamage[0];
                CritDamageMax = Config.BaseCritDamage[1];
                CritUpgradePrice = Config.BaseUpgradeCritPrice;
            }
            else
            {
                // The price grows by 25% per level, matching UpgradeCrit, and the crit formulas
                // are the same ones used there.
                CritUpgradePrice = Config.BaseUpgradeCritPrice * BigInteger.Pow(1.25f, mData.CritLv - 1);

                CritDamageMin = Config.BaseCritDamage[0] + (mData.CritLv / 25) * 1.5f + (mData.CritLv / 50) * 0.5f;
                CritDamageMax = Config.BaseCritDamage[1] + (mData.CritLv / 25) * 2.5f - (mData.CritLv / 100) * 0.5f;
                CritChance = Config.BaseCritChance + (0.5f * (mData.CritLv - 1) - mData.CritLv / sLevelSection * 10)/100f;
            }

            //Accuracy
            if (mData.AccuracyLv > Config.AccuracyMaxLv) { mData.AccuracyLv = Config.AccuracyMaxLv; }

            // The level was just capped at AccuracyMaxLv. Because mData is the live save object,
            // that cap also changes the saved data. Accuracy is the base plus one step per level
            // above 1, rounded to three decimals as in UpgradeAccuracy.
            if (mData.AccuracyLv == 1)
            {
                Accuracy = Config.BaseAccuracy;
                AccuracyUpgradePrice = Config.BaseUpgradeAccuracyPrice;
            }
            else
            {
                // The price grows by 45% per level, matching UpgradeAccuracy.
                AccuracyUpgradePrice = Config.BaseUpgradeAccuracyPrice * BigInteger.Pow(1.45f, mData.AccuracyLv - 1);

                Accuracy = Config.BaseAccuracy + Config.AccuracyIncrementPerLv * (mData.AccuracyLv - 1);
                Accuracy = (float)Math.Round(Accuracy, 3);
            }
        }

        /// <summary>
        /// Runs the two boosters every frame once initialised, unless action is paused. Auto-tap
        /// throws balls while a finger is held or forced, and for half a second after. Money rain
        /// damages the current target and drops balls from above.
        /// </summary>
        private void Update()
        {
            if(!mInited || GameManager.instance.IsPauseAction) { return; }
            float deltaTime = Time.deltaTime;

            EnemyLogic target = LevelManager.instance.GetTarget();

            // Holding resets the half-second grace window every frame. mProlongHold goes negative
            // once the finger has been up longer than that.
            if (ActionPhaseTouch.instance.IsHold || mForceHoldFinger)
            {
                mProlongHold = 0.5f;
            }

            mProlongHold -= deltaTime;

            //auto tap booster
            if (mProlongHold > 0 && BoosterManager.instance.IsBoosterActived(ActionBoosterType.Autotap))
            {
                // Auto-tap only runs from the idle, shoot or auto animations, so dunk and win
                // animations are not interrupted. From idle it switches to the auto animation,
                // which the Complete handler repeats while the hold lasts.
                if (mSkeletonAnimation.AnimationName == IdleAni || mSkeletonAnimation.AnimationName == ShootAni
                    || mSkeletonAnimation.AnimationName == AutoAni)
                {
                    if(mSkeletonAnimation.AnimationName == IdleAni) { mSkeletonAnimation.state.SetAnimation(0, AutoAni, false); }

                    mAutoTapTimer += deltaTime;

                    // Damage is scaled by the actual elapsed time, so output per second does not
                    // depend on frame rate. Example: if the timer reaches 0.12 seconds, the ball
                    // carries damage × 0.12 × the booster modifier.
                    if(mAutoTapTimer >= 0.1f)
                    {
                        Damage damage = MainCharacter.instance.GetDamage();
                        damage.DamageValue *= (mAutoTapTimer * BoosterManager.instance.BoosterModifier(ActionBoosterType.Autotap));

                        Ball b = SpawnRandomBall(AutoAni);
                        
                        b.DamageHolder = damage;

                        // The effect is drawn at the last touch position, even when the hold is
                        // forced by the tutorial.
                        TapEffect.CreateTapEffect(ActionPhaseTouch.instance.LastTouchPos);

                        mAutoTapTimer = 0;
                    }
                }

            }

            //money rain booster
            if(BoosterManager.instance.IsBoosterActived(ActionBoosterType.MoneyRain) && target != null && target.CanTarget)
            {
                // Money rain needs a targetable enemy. Each hit fires once more than 0.1 seconds
                // have built up. It deals (MaxHp × booster modifier + non-crit damage × 3.5) ×
                // elapsed time, at least 1, straight to the game manager rather than through a
                // ball.
                mMoneyRainTimer += deltaTime;

                if(mMoneyRainTimer > 0.1f)
                {
                    if(target != null)
                    {
                        BigInteger damageValue = (target.MaxHp * BoosterManager.instance.BoosterModifier(ActionBoosterType.MoneyRain)
                                                    + GetDamage(false).DamageValue * 3.5f) * mMoneyRainTimer;
                        // Clamped so that a tiny elapsed time or low HP never yields zero damage.
                        if(damageValue < 1) { damageValue = 1; }

                        // The damage number and tap effect appear at a random point within the
                        // middle 60% of the screen width and between 50% and 70% of its height.
                        Vector2 screenPos = Vector2.zero;
                        screenPos.x = UnityEngine.Random.Range(0.2f, 0.8f) * UnityEngine.Screen.width;
                        screenPos.y = UnityEngine.Random.Range(0.5f, 0.7f) * UnityEngine.Screen.height;

                        GameManager.instance.OnDealDamage(damageValue);
                        FlyingDamage.CreateObject(damageValue.ToDisplayString(), Camera.main.ScreenToWorldPoint(screenPos), false);
                        TapEffect.CreateTapEffect(screenPos);
                    }

                    mMoneyRainTimer = 0;
                }


                // Separate from the timed hit above: one ball spawns every frame while money rain
                // runs. It starts just above the top edge of the screen, is moved near the current
                // cloth if there is one, and is thrown straight down with a random spin.
                Vector3 spawnPos = Vector3.zero;
                spawnPos.x = UnityEngine.Random.Range(0.1f, 0.9f) * UnityEngine.Screen.width;
                spawnPos.y = 1.1f * UnityEngine.Screen.height;

                spawnPos = Camera.main.ScreenToWorldPoint(spawnPos);
                // With a screen z of 0, the converted point lies at the camera's depth, so z is
                // reset to keep the ball on the 2D plane.
                spawnPos.z = 0;

                Cloth currentCloth = LevelManager.instance.GetCurrentCloth();
                if(currentCloth != null)
                {
                    spawnPos.x = currentCloth.transform.position.x + UnityEngine.Random.Range(-1f, 1f);
                }


                Ball ball = Ball.CreateObject(false, 1.4f);
                ball.transform.position = spawnPos;

                ball.MyBody2D.velocity = UnityEngine.Vector3.down * 10f;
                ball.MyBody2D.AddTorque(UnityEngine.Random.Range(-30, 30));
            }

            // Cleared every frame, so ForceHoldTutorial has to be called each frame to keep the
            // hold going.
            mForceHoldFinger = false;
        }

        /// <summary>
        /// Aura opacity rises by 0.05 per rage step. Example: a rage value of 3 gives alpha 0.15.
        /// </summary>
        void OnRageChanged(RageType _type)
        {
            Color c = mAura.color;
            c.a = 0.05f * (int)_type;

            mAura.color = c;
        }

        /// <summary>
        /// Turns a tap into a shot animation; the damage itself travels with the ball spawned at
        /// the animation's Shoot event. Taps during win or dunk animations are ignored. A tap while
        /// a shot is still winding up sets mForceShoot, so one more shot starts as soon as the ball
        /// leaves.
        /// </summary>
        public void DealDamage(Vector2 pos, bool tapeffect = true)
        {
            if (Array.Exists(WinAni, x => x == mSkeletonAnimation.AnimationName) || Array.Exists(DunkAni, x => x == mSkeletonAnimation.AnimationName))
                return;

            if (mCanSkip || mSkeletonAnimation.AnimationName == IdleAni)
            {
                mSkeletonAnimation.state.SetAnimation(0, ShootAni, false);
            }
            else if (mSkeletonAnimation.AnimationName == ShootAni && !mCanSkip)
            {
                mForceShoot = true;
            }
                

            if(tapeffect)
                TapEffect.CreateTapEffect(pos);
        }

        /// <summary>
        /// Places and mirrors the character for the level's direction, forcing the x offset to the
        /// side opposite the direction. Example: with an origin x of 2, direction 1 gives x = -2
        /// and a positive scale, while direction -1 gives x = 2 and a flipped scale. The two
        /// attachment calls show the same image in one of two slots depending on the sign and clear
        /// the other; a direction of 0 clears both.
        /// </summary>
        void OnDirectionChange()
        {
            Vector3 pos = mOriginPosition;
            pos.x = -Mathf.Abs(pos.x) * LevelManager.instance.CurrentDirection ;
            transform.localPosition = pos;

            Vector3 scale = mOriginScale;
            scale.x = Mathf.Abs(scale.x) * LevelManager.instance.CurrentDirection;
            transform.localScale = scale;

            mSkeletonAnimation.skeleton.SetAttachment("Jordan_0000s_0016_24", 
                LevelManager.instance.CurrentDirection < 0 ? "Jordan_0000s_0016_23" : null);
            
            mSkeletonAnimation.skeleton.SetAttachment("Jordan_0000s_0016_23",
                LevelManager.instance.CurrentDirection > 0 ? "Jordan_0000s_0016_23" : null);
        }

        /// <summary>
        /// Spawns a ball near the character and throws it with a force mirrored by direction. The
        /// spawn x uses the opposite sign, so the ball starts on the character's side. The chosen
        /// force is kept in forceVector.
        /// </summary>
        Ball SpawnRandomBall(string animName)
        {
            int direction = LevelManager.instance.CurrentDirection;

            Ball ball = Ball.CreateObject(false, 4f);
            ball.MyBody2D.velocity = Vector3.zero;

            Vector3 spawnpos;
            // Auto-tap switches between two spawn points and forces on odd and even calls, so
            // consecutive auto balls come from different positions.
            if (animName == AutoAni)
            {
                mAutoFrame++;
                if(mAutoFrame % 2 == 0)
                {
                    spawnpos = new Vector3(1.3f * LevelManager.instance.CurrentDirection * -1, -0.2f, 0);
                    forceVector = new Vector2((140 + UnityEngine.Random.Range(-15, 5)) * direction, 750); 

                }
                else
                {
                    spawnpos = new Vector3(1.9f * LevelManager.instance.CurrentDirection * -1, -0.2f, 0);
                    forceVector = new Vector2((160 + UnityEngine.Random.Range(-15, 5)) * direction, 760);
 
                }
            }
            else
            {
                spawnpos = new Vector3(1.3f * LevelManager.instance.CurrentDirection * -1, -0.2f, 0);

                // A successful accuracy roll picks one of six force presets, and a failed roll
                // picks one of three others. Integer Random.Range excludes its upper bound, so
                // Range(0, 6) yields 0 to 5 and Range(0, 3) yields 0 to 2, which means every case
                // is covered.
                if (UnityEngine.Random.Range(0f, 1f) <= MainCharacter.instance.GetAccuracy())
                {
                    switch (UnityEngine.Random.Range(0, 6))
                    {
                        case 0:
                            forceVector = new Vector2((155 + UnityEngine.Random.Range(-20, 10)) * direction, 700);
                            break;
                        case 1:
                            forceVector = new Vector2((140 + UnityEngine.Random.Range(-15, 5)) * direction, 750);
                            break;
                        case 2:
                            forceVector = new Vector2((122 + UnityEngine.Random.Range(-8, 10)) * direction, 800);
                            break;
                        case 3:
                            forceVector = new Vector2(135 * direction, UnityEngine.Random.Range(700, 790));
                            break;
                        case 4:
                            forceVector = new Vector2(175 * direction, UnityEngine.Random.Range(600, 650));
                            break;
                        case 5:
                            forceVector = new Vector2(205 * direction, UnityEngine.Random.Range(550, 600));
                            break;
                    }
                }
                else
                {
                    switch (UnityEngine.Random.Range(0, 3))
                    {
                        case 0:
                            forceVector = new Vector2(UnityEngine.Random.Range(187, 199) * direction, UnityEngine.Random.Range(685, 750));
                            break;
                        case 1:
                            forceVector = new Vector2(UnityEngine.Random.Range(110, 120) * direction, UnityEngine.Random.Range(685, 750));
                            break;
                        case 2:
                            forceVector = new Vector2(UnityEngine.Random.Range(130, 145) * direction, UnityEngine.Random.Range(600, 650));
                            break;
                    }

                   
                }
            }

            ball.transform.position = spawnpos;
            ball.MyBody2D.AddForce(forceVector);
            // Integer Random.Range gives a spin between -29 and -15.
            ball.MyBody2D.AddTorque(-UnityEngine.Random.Range(15, 30));

            return ball;
        }

        /// <summary>
        /// Starts a dunk on the current target. Returns false when there is no targetable enemy or
        /// the character is in any animation other than idle, shoot or auto. The time of the Dunk
        /// event in the chosen animation sets how long the character flies in, and the rest of the
        /// animation is used to come back down.
        /// </summary>
        public bool SkillDunk()
        {
            EnemyLogic logic = LevelManager.instance.GetTarget();
            if(logic == null || !logic.CanTarget)
            {
                return false;
            }

            if (!(mSkeletonAnimation.AnimationName == IdleAni || mSkeletonAnimation.AnimationName == ShootAni
                    || mSkeletonAnimation.AnimationName == AutoAni))
                return false;

            string anim = DunkAni[UnityEngine.Random.Range(0, DunkAni.Length)];

            SkeletonData skeletonData = mSkeletonAnimation.skeleton.data;
            Spine.Animation _animation = skeletonData.FindAnimation(anim);
            float totalTime = _animation.duration;
            float flyTime = 0;

            // Scans every event timeline for an event named Dunk. If several match, the last one
            // wins; if none match, flyTime stays 0.
            for(int i = 0; i < _animation.timelines.Count; i++)
            {
                if (_animation.timelines.Items[i] is EventTimeline)
                {
                    EventTimeline eventTimeline = _animation.timelines.Items[i] as EventTimeline;
                    for (int j = 0; j < eventTimeline.Events.Length; j++)
                    {
                        if (eventTimeline.Events[j].data.Name == "Dunk")
                        {
                            flyTime = eventTimeline.Events[j].Time;
                        }
                    }
                }
            }

            // Slows the game to 40% speed and dims the map and chest. The nested tween callbacks
            // undo all of this when the descent finishes.
            mAura.gameObject.SetActive(false);
            LevelManager.instance.SetMapColorTarget(0, flyTime - 0.1f);
            FairyChest.instance.SetColorTarget(0);
            Time.timeScale = 0.4f;

            // The attack point is offset from the start position and mirrored the same way as in
            // OnDirectionChange.
            Vector3 attackPos = mOriginPosition + new Vector3(0.5f, 1f, 0);
            attackPos.x = -Mathf.Abs(attackPos.x) * LevelManager.instance.CurrentDirection;

            // Moves in for flyTime, then returns only y to the start over the remaining time. The
            // Complete handler for dunk animations calls OnDirectionChange, which restores the
            // full position.
            transform.DOMove(attackPos, flyTime).OnComplete(() =>
            {
                transform.DOMoveY(mOriginPosition.y, totalTime - flyTime).OnComplete(() => 
                {
                    mAura.gameObject.SetActive(true);
                    LevelManager.instance.OnRageChange(GameManager.instance.RageValue);
                    FairyChest.instance.SetColorTarget(1);
                    Time.timeScale = 1f;
                });
            });

            // This animation's Dunk event triggers the damage in the Event handler set up in
            // Start.
            mSkeletonAnimation.state.SetAnimation(0, anim, false);

            return true;
        }
		
		/// <summary>
		/// Fetches the SkeletonAnimation, which Init and every animation call need, and wires the
		/// Spine state callbacks that chain animations and spawn balls.
		/// </summary>
		void Start()
        {
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();

            // Picks the next animation whenever one finishes. Auto repeats while the finger is
            // held and the booster is active; otherwise it falls back to idle. Idle loops, and on
            // the fifth finished loop it plays a shot unless action is paused. Shoot, dunk and win
            // all return to idle; dunk and win also restore the mirrored placement, and win
            // restarts the idle count.
            mSkeletonAnimation.state.Complete += entry =>
            {
                if(entry.animation.name == AutoAni)
                {
                    if(ActionPhaseTouch.instance.IsHold && BoosterManager.instance.IsBoosterActived(ActionBoosterType.Autotap))
                    {
                        mSkeletonAnimation.state.SetAnimation(0, AutoAni, false);
                    }
                    else
                    {
                        mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);
                    }
                }
                else
                {
                    if (entry.animation.name == IdleAni)
                    {
                        mIdleCounter++;
                        if(mIdleCounter >= 5 && !GameManager.instance.IsPauseAction)
                        {
                            mSkeletonAnimation.state.SetAnimation(0, ShootAni, false);
                            mIdleCounter = 0;
                        }
                        else
                        {
                            mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);
                        }
                    }
                    else if (entry.animation.name == ShootAni)
                    {
                        mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);
                    }
                    else if (Array.Exists(DunkAni, x => x == entry.animation.name))
                    {
                        OnDirectionChange();
                        mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);

                    }
                    else if (Array.Exists(WinAni, x => x == entry.animation.name))
                    {
                        OnDirectionChange();
                        mSkeletonAnimation.state.SetAnimation(0, IdleAni, false);
                        mIdleCounter = 0;
                    }
                }
            };

            // A starting shot closes the skip window until its Shoot event. Any other animation
            // that starts resets playback speed to normal.
            mSkeletonAnimation.state.Start += entry =>
            {
                if(entry.animation.name == ShootAni)
                {
                    mCanSkip = false;
                }
                else
                {
                    mSkeletonAnimation.timeScale = 1f;
                }
            };

            // The Shoot event releases a ball with a fresh damage roll, reopens the skip window
            // and immediately starts any queued shot. The Dunk event deals the boosted damage
            // straight to the game manager, shows the number at the character, and throws a ball
            // downward from the cloth position with a random sideways force.
            mSkeletonAnimation.state.Event += (entry, e) => {
                
                if(e.Data.Name == "Shoot" && entry.animation.name == ShootAni)
                {
                    Ball b = SpawnRandomBall(ShootAni);
                    
                    b.DamageHolder = GetDamage();
                    mCanSkip = true;

                    if (mForceShoot)
                    {
                        mForceShoot = false;
                        mSkeletonAnimation.state.SetAnimation(0, ShootAni, false);
                    }
                }
                else if(e.Data.Name == "Dunk")
                {
                    Damage dunkDamage = GetDamage();
                    dunkDamage.DamageValue *= BoosterManager.instance.BoosterModifier(ActionBoosterType.SkillDunk);

                    GameManager.instance.OnDealDamage(dunkDamage.DamageValue);
                    FlyingDamage.CreateObject(dunkDamage.DamageValue.ToDisplayString(), transform.position, dunkDamage.IsCrit);

                    Ball ball = Ball.CreateObject(false, 4f);
                    ball.MyBody2D.velocity = Vector3.zero;
                   
                    Vector3 spawnpos = LevelManager.instance.ClothPosition();
                    spawnpos.z = 0;

                    ball.transform.position = spawnpos;

                    ball.MyBody2D.AddForce(new Vector2(UnityEngine.Random.Range(0, 2000) * LevelManager.instance.CurrentDirection, -400f));
                    ball.MyBody2D.AddTorque(-UnityEngine.Random.Range(15, 30));

                }
            };
        }

        /// <summary>
        /// One row per artifact record index. Each row lists slots, with one attachment name per
        /// artifact level.
        /// </summary>
        [Header("Artifact Skins")]
        SpineAttachmentHolder[][] CharacterSkinHolder;
        /// <summary>
        /// Fills the rows for the first seven artifact indexes in order, so the config needs at
        /// least seven records. Rows beyond those stay null and are skipped by UpdateArtifactSkin.
        /// The method then applies each artifact's current level.
        /// </summary>
        public void InitArtifactSkin()
        {
            int recordCount = ArtifactManager.instance.ArtifactConfig.Record.Count;
            CharacterSkinHolder = new SpineAttachmentHolder[recordCount][];

            int index = 0;

            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0007_Than",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0007_Than",
                        "Jordan_0001s_0007_Than",
                        "Jordan_0002s_0007_Than",
                        "Jordan_0005s_0007_Than",
                        "Jordan_0004s_0007_Than",
                        "Jordan_0003s_0007_Than",
                    }
                },
            };


            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0009_cp1",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0009_cp1",
                        "Jordan_0001s_0009_cp1",
                        "Jordan_0002s_0009_cp1",
                        "Jordan_0005s_0009_cp1",
                        "Jordan_0004s_0009_cp1",
                        "Jordan_0003s_0009_cp1",

                    }
                },

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0010_cp2",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0010_cp2",
                        "Jordan_0001s_0010_cp2",
                        "Jordan_0002s_0010_cp2",
                        "Jordan_0005s_0010_cp2",
                        "Jordan_0004s_0010_cp2",
                        "Jordan_0003s_0010_cp2",

                    }
                },

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0012_ctr1",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0012_ctr1",
                        "Jordan_0001s_0012_ctr1",
                        "Jordan_0002s_0012_ctr1",
                        "Jordan_0005s_0012_ctr1",
                        "Jordan_0004s_0012_ctr1",
                        "Jordan_0003s_0012_ctr1",

                    }
                },
                

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0013_ctr2",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0013_ctr2",
                        "Jordan_0001s_0013_ctr2",
                        "Jordan_0002s_0013_ctr2",
                        "Jordan_0005s_0013_ctr2",
                        "Jordan_0004s_0013_ctr2",
                        "Jordan_0003s_0013_ctr2",

                    }
                },
            };

            // A null entry at level 0 clears the slot, so nothing is shown there until the
            // artifact is levelled up.
            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0001s_0000_Non",
                    AttachmentNames = new string[]
                    {
                        null,
                        "Jordan_0001s_0000_Non",
                        "Jordan_0002s_0000_Non",
                        "Jordan_0005s_0000_Non",
                        "Jordan_0004s_0000_Non",
                        "Jordan_0003s_0000_Non",
                    }
                },
            };

            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0001s_0001_Kinh",
                    AttachmentNames = new string[]
                    {
                        null,
                        "Jordan_0001s_0001_Kinh",
                        "Jordan_0002s_0001_Kinh",
                        "Jordan_0005s_0001_Kinh",
                        "Jordan_0004s_0001_Kinh",
                        "Jordan_0003s_0001_Kinh",
                    }
                },
            };

            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0003_tp1",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0003_tp1",
                        "Jordan_0001s_0003_tp1",
                        "Jordan_0002s_0003_tp1",
                        "Jordan_0005s_0003_tp1",
                        "Jordan_0004s_0003_tp1",
                        "Jordan_0003s_0003_tp1",
                    }
                },

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0005_tr1",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0005_tr1",
                        "Jordan_0001s_0005_tr1",
                        "Jordan_0002s_0005_tr1",
                        "Jordan_0005s_0005_tr1",
                        "Jordan_0004s_0005_tr1",
                        "Jordan_0003s_0005_tr1",
                    }
                },
            };


            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0004_tp2",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0004_tp2",
                        "Jordan_0001s_0004_tp2",
                        "Jordan_0002s_0004_tp2",
                        "Jordan_0005s_0004_tp2",
                        "Jordan_0004s_0004_tp2",
                        "Jordan_0003s_0004_tp2",
                    }
                },

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0006_tr2",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0006_tr2",
                        "Jordan_0001s_0006_tr2",
                        "Jordan_0002s_0006_tr2",
                        "Jordan_0005s_0006_tr2",
                        "Jordan_0004s_0006_tr2",
                        "Jordan_0003s_0006_tr2",
                    }
                },
            };

            CharacterSkinHolder[index++] = new SpineAttachmentHolder[]
            {
                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0008_bcp",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0008_bcp",
                        "Jordan_0001s_0008_bcp",
                        "Jordan_0002s_0008_bcp",
                        "Jordan_0005s_0008_bcp",
                        "Jordan_0004s_0008_bcp",
                        "Jordan_0003s_0008_bcp",
                    }
                },

                new SpineAttachmentHolder() {
                    SlotName = "Jordan_0000s_0011_bctr",
                    AttachmentNames = new string[]
                    {
                        "Jordan_0000s_0011_bctr",
                        "Jordan_0001s_0011_bctr",
                        "Jordan_0002s_0011_bctr",
                        "Jordan_0005s_0011_bctr",
                        "Jordan_0004s_0011_bctr",
                        "Jordan_0003s_0011_bctr",
                    }
                },
            };


            for (int i = 0; i < recordCount; i++)
            {
                UpdateArtifactSkin(i, ArtifactManager.instance.GetArtifactLevel(i));
            }
        }

        /// <summary>
        /// Sets every slot in the artifact's row to the attachment for the given level. Each row
        /// has six names, so the level must be 0 to 5. The order of the entries, not their names,
        /// decides what each level shows.
        /// </summary>
        public void UpdateArtifactSkin(int index, int level)
        {
            if (CharacterSkinHolder[index] == null)
            {
                return;
            }

            for (int i = 0; i < CharacterSkinHolder[index].Length; i++)
            {
                SpineAttachmentHolder holder = CharacterSkinHolder[index][i];
                mSkeletonAnimation.skeleton.SetAttachment(holder.SlotName, holder.AttachmentNames[level]);
            }
        }

        /// <summary>
        /// Replaces the ball image in three slots by cloning each slot's default-skin attachment
        /// onto the given sprite and material and placing the clones in a new skin. Each call
        /// builds the skin from scratch, so earlier ball sprites are not kept. Update(0) refreshes
        /// the skeleton without advancing the current animation.
        /// </summary>
        public void OnChangeBallSkin(Sprite ballSprite)
        {
            var skeleton = mSkeletonAnimation.skeleton;
            var skeletonData = skeleton.Data;
            var defaultSkin = skeletonData.FindSkin("default");

            var newSkin = new Skin(string.Empty);  
            int slotIndex = skeleton.FindSlotIndex("Dunk_item_Bong");

            //equip skin on slot
            Attachment item = defaultSkin.GetAttachment(slotIndex, "Dunk_item_Bong");
            Attachment clonedItem = item.GetRemappedClone(ballSprite, GetComponent<Renderer>().material, true, true, true);
            if (clonedItem != null)
                newSkin.SetAttachment(slotIndex, "Dunk_item_Bong", clonedItem);

            slotIndex = skeleton.FindSlotIndex("Dunk_item_Bong2");
            // All three slots look up the attachment under the same name, each in its own slot.
            item = defaultSkin.GetAttachment(slotIndex, "Dunk_item_Bong");
            clonedItem = item.GetRemappedClone(ballSprite, GetComponent<Renderer>().material, true, true, true);
            if (clonedItem != null)
                newSkin.SetAttachment(slotIndex, "Dunk_item_Bong", clonedItem);

            slotIndex = skeleton.FindSlotIndex("Dunk_item_Bong3");
            item = defaultSkin.GetAttachment(slotIndex, "Dunk_item_Bong");
            clonedItem = item.GetRemappedClone(ballSprite, GetComponent<Renderer>().material, true, true, true);
            if (clonedItem != null)
                newSkin.SetAttachment(slotIndex, "Dunk_item_Bong", clonedItem);

            skeleton.SetSkin(newSkin);

            //applied skin without changing current animation
            mSkeletonAnimation.Update(0f);
        }

        /// <summary>
        /// Clears all tracks before starting a random win animation. While it plays, taps and dunks
        /// are ignored, and when it completes the character returns to idle.
        /// </summary>
        public void ForcePlayWinAnimation()
        {
            mSkeletonAnimation.state.ClearTracks();
            mSkeletonAnimation.state.SetAnimation(0, WinAni[UnityEngine.Random.Range(0, WinAni.Length)], false);

        }

        /// <summary>
        /// Starts a shot directly and restarts the idle count, so the automatic shot does not
        /// follow straight after.
        /// </summary>
        public void ForceShootTutorial()
        {
            mSkeletonAnimation.state.SetAnimation(0, ShootAni, false);
            mIdleCounter = 0;
        }

        /// <summary>
        /// Lasts only one frame, because Update clears it.
        /// </summary>
        public void ForceHoldTutorial()
        {
            mForceHoldFinger = true;
        }
    }
}
