/*
 * Tracks which main ball skins are unlocked, which one is in use and the progress toward unlocking
 * each one, and stores them with the save system under the key "ballskin". SetData must run before
 * any query, because every accessor reads mData. Init loads the skin config, applies the current
 * sprite to the character and checks each locked record's requirement. A requirement that is
 * already met unlocks silently; otherwise a handler is attached to the playtime, ads-viewed or
 * level-up event, and it unlocks the skin with a popup and detaches itself once the requirement is
 * met.
 */
using System; 
using System.Collections.Generic;
using AFramework;
using com.spacepuppy.Collections;
using UnityEngine;
namespace DunkMaster
{
	public class BallSkinManager : SingletonMono<BallSkinManager>, ISaveData
	{
		public class BallSkinSaveData
        {
            public int SAVE_VERSION = 1;
            public int UsedSkinIndex;
            /// <summary>
            /// Ids of unlocked skins; SetData seeds it with id 0 when it is missing.
            /// </summary>
            public List<int> MainBallUnlocked;
            /// <summary>
            /// Stored progress values keyed by skin id; UnlockMainBall removes a skin's entry when
            /// that skin unlocks.
            /// </summary>
            public BallUnlockProgressDic MainBallCacheValue;

            /// <summary>
            /// A concrete, non-generic subclass marked Serializable, so it can be kept as a field
            /// of the save data.
            /// </summary>
            [Serializable]
            public class BallUnlockProgressDic : SerializableDictionaryBase<int, long> { }
        }

        private BallSkinSaveData mData;
        public System.Action EventBallUnlock;

        public Sprite[] MainBallSprites;
        public Sprite[] PetBallSprites;

        private bool mInited;

        private BallSkinConfig MainBallConfig;

        public object GetData()
        {
            return mData;
        }

        public void RegisterSaveData()
        {
            SaveGameManager.instance.RegisterMandatoryData("ballskin", this);
        }

        public void SetData(string data)
        {
            // A null or empty string gives fresh defaults; anything else is parsed as JSON.
            if (string.IsNullOrEmpty(data))
                mData = new BallSkinSaveData();
            else
                mData = JsonUtility.FromJson<BallSkinSaveData>(data);
            // A freshly built instance leaves both collections null, so they are filled in here
            // and later Contains and ContainsKey calls have something to read.
            if (mData.MainBallUnlocked == null)
            {
                // Skin 0 starts unlocked, which matches the default UsedSkinIndex of 0.
                mData.MainBallUnlocked = new List<int>() { 0 };
            }
            if (mData.MainBallCacheValue == null)
            {
                mData.MainBallCacheValue = new BallSkinSaveData.BallUnlockProgressDic();
            }
        }

        public bool IsMainBallUnlocked(int id)
        {
            return mData.MainBallUnlocked.Contains(id);
        }

        public BallSkinConfig GetMainBallConfig()
        {
            return MainBallConfig;
        }

        public Sprite GetCurrentMainBallSprite()
        {
            // UsedSkinIndex indexes the sprite array directly, so the array order must match the
            // skin ids.
            return MainBallSprites[mData.UsedSkinIndex];
        }

        public int GetCurrentMainBallIndex()
        {
            return mData.UsedSkinIndex;
        }

        public Sprite GetMainBallSprite(int id)
        {
            return MainBallSprites[id];
        }
        
        /// <summary>
        /// Returns 0 for any id with no stored entry, including skins already unlocked, whose entry
        /// has been removed.
        /// </summary>
        public long GetUnlockProgress(int id)
        {
            if(mData.MainBallCacheValue.ContainsKey(id))
            {
                return mData.MainBallCacheValue[id];
            }
            return 0;
        }

        public void UpdateUnlockProgress(int id, long newValue)
        {
            // Adds a new entry or overwrites the existing one.
            mData.MainBallCacheValue[id] = newValue;
        }

        public void UnlockMainBall(int id, bool showPopup = true)
        {
            // A repeated unlock does nothing, so no second popup or event is raised.
            if(mData.MainBallUnlocked.Contains(id)) return;
            else
            {
                if(mData.MainBallCacheValue.ContainsKey(id))
                {
                    mData.MainBallCacheValue.Remove(id);
                }
                mData.MainBallUnlocked.Add(id);
                if (showPopup)
                {
                    SingletonMono<PopupManager>.instance.Push("PopupUnlockBall", id);
                }
                // Raised after the id is added, so listeners already see the skin as unlocked.
                if(EventBallUnlock != null) EventBallUnlock();
            }

        }

        public Sprite GetCurrentPetBallSprite()
        {
            return PetBallSprites[0];
        }

        public void Init()
        {
            MainBallConfig = Resources.Load<BallSkinConfig>("Config/BallSkinConfig");
            // Reads mData, so the save data must already be set when Init runs.
            SingletonMono<MainCharacter>.instance.OnChangeBallSkin(GetCurrentMainBallSprite());
            SingletonUI<MainMenu>.instance.BallTab.InitUI();
            foreach (var record in MainBallConfig.Record)
            {
                // Skins that are already unlocked get no handler.
                if(IsMainBallUnlocked(record.Index)) continue;
                // Each iteration's cacheConfig is captured by its own handler, so each handler
                // unlocks only its own record's Index.
                var cacheConfig = record;

                if(cacheConfig.RequirementType == ItemUnlockRequirement.None)
                {
                    UnlockMainBall(cacheConfig.Index, false);
                }
                else if (cacheConfig.RequirementType == ItemUnlockRequirement.Playtime)
                {
                    // The value is minutes written as text; for example, "30" becomes 1800
                    // seconds, which is compared with TotalPlaytime. Text that is not a number
                    // makes Parse throw.
                    double secondRequire = Double.Parse(cacheConfig.RequitementValue);
                    secondRequire *= 60;
                    if(Singleton<GameData>.instance.TotalPlaytime >= secondRequire)
                    {
                        UnlockMainBall(cacheConfig.Index, false);
                    }
                    else
                    {
                        // Runs on every playtime update. Once the threshold is reached it unlocks
                        // the skin with a popup, unsubscribes and clears CheckEvent, so it acts at
                        // most once.
                        cacheConfig.CheckEvent = () =>
                        {
                            if(Singleton<GameData>.instance.TotalPlaytime >= secondRequire)
                            {
                                UnlockMainBall(cacheConfig.Index, true);
                                Singleton<GameData>.instance.EventOnPlaytimeUpdated -= cacheConfig.CheckEvent;
                                cacheConfig.CheckEvent = null;
                                return;
                            }
                        };
                        Singleton<GameData>.instance.EventOnPlaytimeUpdated += cacheConfig.CheckEvent;
                    }

                }
                else if (cacheConfig.RequirementType == ItemUnlockRequirement.TotalAds)
                {
                    // The required number of ads viewed, written as integer text; for example, "5"
                    // unlocks the skin when TotalAdsViewed reaches 5.
                    int adsRequire = Int32.Parse(cacheConfig.RequitementValue);
                    if(SingletonMono<AdsManager>.instance.TotalAdsViewed >= adsRequire)
                    {
                        UnlockMainBall(cacheConfig.Index, false);
                    }
                    else
                    {
                        
                        // Same one-shot pattern as the playtime handler, attached to
                        // AdsViewedEvent.
                        cacheConfig.CheckEvent = () =>
                        {
                            if(SingletonMono<AdsManager>.instance.TotalAdsViewed >= adsRequire)
                            {
                                UnlockMainBall(cacheConfig.Index, true);
                                SingletonMono<AdsManager>.instance.AdsViewedEvent -= cacheConfig.CheckEvent;
                                cacheConfig.CheckEvent = null;
                                return;
                            }
                        };
                        SingletonMono<AdsManager>.instance.AdsViewedEvent += cacheConfig.CheckEvent;
                    }

                }
                else if (cacheConfig.RequirementType == ItemUnlockRequirement.ReachLevel)
                {
                    // Compared with the highest level reached, not the current level.
                    int levelRequire = Int32.Parse(cacheConfig.RequitementValue);
                    if(SingletonMono<LevelManager>.instance.GetHighestLevel() >= levelRequire)
                    {
                        UnlockMainBall(cacheConfig.Index, false);
                    }
                    else
                    {
                        // Same one-shot pattern, checked each time EventLevelUp fires.
                        cacheConfig.CheckEvent = () =>
                        {
                            if(SingletonMono<LevelManager>.instance.GetHighestLevel() >= levelRequire)
                            {
                                UnlockMainBall(cacheConfig.Index, true);
                                SingletonMono<LevelManager>.instance.EventLevelUp -= cacheConfig.CheckEvent;
                                cacheConfig.CheckEvent = null;
                                return;
                            }
                        };
                        SingletonMono<LevelManager>.instance.EventLevelUp += cacheConfig.CheckEvent;
                    }
                }
            }
            mInited = true;
        }

        /// <summary>
        /// Stores the index that GetCurrentMainBallSprite reads and pushes the new sprite to the
        /// character right away.
        /// </summary>
        public void SelectBallSkin(int index)
        {
            mData.UsedSkinIndex = index;
            SingletonMono<MainCharacter>.instance.OnChangeBallSkin(GetCurrentMainBallSprite());
        }
	}
}
