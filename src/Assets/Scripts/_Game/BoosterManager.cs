/*
 * Keeps saved booster item counts and upgrade levels, plus in-memory countdown timers for active
 * boosters. SetData loads or defaults the saved record, Init builds the six timers and the menu's
 * booster UI, and Update then ticks the timers down each frame that is not paused. UseBooster
 * spends one item and either fires a skill dunk or extends that type's timer, while other code
 * reads activity and strength through the query methods.
 */
using System; 
using System.Collections.Generic;
using UnityEngine;
using AFramework;
namespace DunkMaster
{
	public class BoosterManager : SingletonMono<BoosterManager>, ISaveData
	{
        /// <summary>
        /// Serialized with JsonUtility; both arrays have six slots indexed by the integer value of
        /// ActionBoosterType.
        /// </summary>
        [Serializable]
        public class BoosterSaveData
        {
            public int[] BoosterItem;
            public int[] BoosterLevel;

            public BoosterSaveData()
            {
                // A new save starts with one item for each of the first four types and none for
                // the last two; all levels start at zero.
                BoosterItem = new int[] { 1, 1, 1, 1, 0, 0 };
                BoosterLevel = new int[6];
            }
        }

        /// <summary>
        /// Null until SetData runs, so every item or level method needs SetData called first.
        /// </summary>
        private BoosterSaveData mData;
        private bool mInited;

        /// <summary>
        /// Remaining active seconds per type; kept only in memory, so running boosters are not
        /// saved.
        /// </summary>
        private Dictionary<ActionBoosterType, float> mBoosterTime;

        public object GetData()
        {
            return mData;
        }

        public void RegisterSaveData()
        {
            SaveGameManager.instance.RegisterMandatoryData("booster", this);
        }

        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
                mData = new BoosterSaveData();
            else
                mData = JsonUtility.FromJson<BoosterSaveData>(data);
        }

        public bool Inited {  get { return mInited; } }

		public void  Init ()
		{
            // Every timer starts at zero, which counts as inactive.
            mBoosterTime = new Dictionary<ActionBoosterType, float>();
            for(int i = 0; i < 6; i++)
            {
                mBoosterTime[(ActionBoosterType) i] = 0;
            }
            SingletonUI<MainMenu>.instance.InitBoosterUI();
            mInited = true;
        }

        void Update()
        {
            // Timers freeze before Init and while the game pauses actions.
            if (!mInited || SingletonMono<GameManager>.instance.IsPauseAction)
                return;
            float dt = Time.deltaTime;
            for(int i = 0; i < 6; i++)
            {
                // Only positive timers are decremented, so a timer can end slightly below zero but
                // stops there.
                if(mBoosterTime[(ActionBoosterType) i] > 0)
                {
                    mBoosterTime[(ActionBoosterType)i] -= dt;
                }
            }
        }

        public bool IsBoosterActived(ActionBoosterType _type)
        {
            return mBoosterTime[_type] > 0;
        }

        public float BoosterRemainTime(ActionBoosterType _type)
        {
            return mBoosterTime[_type];
        }

        /// <summary>
        /// Strength grows with saved level: Autotap at level 2 gives 70 + 5*2 = 80, and MoneyRain
        /// at level 0 gives 0.035. DoubleDamage is a flat 2; unlisted types give 1.
        /// </summary>
        public float BoosterModifier(ActionBoosterType _type)
        {
            switch (_type)
            {
                case ActionBoosterType.Autotap:
                    return 70f + 5 * mData.BoosterLevel[(int)_type];
                case ActionBoosterType.SkillDunk:
                    return 700f + 50 * mData.BoosterLevel[(int)_type];
                case ActionBoosterType.MoneyRain:
                    return 0.035f + 0.01f * mData.BoosterLevel[(int)_type];
                case ActionBoosterType.DoubleDamage:
                    return 2;
            }
            return 1;
        }

        public int GetBoosterRemain(ActionBoosterType _type)
        {
            return mData.BoosterItem[(int)_type];
        }

        public bool BuyBooster(ActionBoosterType _type, int num, ItemGainReason _reason = ItemGainReason.Buy)
        {
            mData.BoosterItem[(int)_type] += num;
            return true;
        }

        public bool UseBooster(ActionBoosterType _type)
        {
            if(mData.BoosterItem[(int)_type] > 0)
            {
                // SkillDunk has no timer; when the character refuses the dunk, the item is kept
                // and false is returned.
                if(_type == ActionBoosterType.SkillDunk)
                {
                    if(!SingletonMono<MainCharacter>.instance.SkillDunk())
                    {
                        return false;
                    }
                }
                else
                {
                    // Time stacks on what remains, scaled by the artifact multiplier: at 1.5, an
                    // Autotap use adds 20 * 1.5 = 30 seconds.
                    mBoosterTime[_type] += GetBoosterTimeAdded(_type) * Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xBoosterTime);
                }
                mData.BoosterItem[(int)_type]--;
                return true;
            } 
            return false;
        }

        public float GetBoosterTimeAdded(ActionBoosterType _type)
        {
            switch (_type)
            {
                case ActionBoosterType.Autotap: return 20f;
                case ActionBoosterType.DoubleDamage: return 3600;
            }
            return 20f;
        }
    }
}
