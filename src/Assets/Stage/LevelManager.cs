/*
 * Runs the stage loop: enemies come one at a time in waves, and the boss fights and level changes
 * follow from those waves. Update spawns a new enemy whenever the enemy list is empty. It spawns a
 * boss at wave WavePerLevel unless a random wave is active, a mini boss at wave 3, and a normal
 * enemy otherwise. OnEnemyDead pays the reward, then either moves to the next wave or calls
 * LevelUp after a boss kill. LevelUp refreshes the level formulas, the tutorials and the map.
 * Progress is stored in StageSaveData through the save system. SetData must run before Init,
 * because Init and most methods read mData. Rage changes and SetMapColorTarget set a black
 * overlay's target alpha, which Update eases toward.
 */
using System.Collections.Generic;
using UnityEngine;

using AFramework;
using B83.ExpressionParserBigInteger;

namespace DunkMaster
{
    public class LevelManager : SingletonMono<LevelManager>, ISaveData
    {
        private class StageSaveData
        {
            /// <summary>
            /// Every public field here is written to and read from JSON through GetData and
            /// SetData.
            /// </summary>
            public int SAVE_VERSION = 1;

            public int CurrentLevel = 1;

            public int HighestLevel = 1;

            /// <summary>
            /// Counts kills in the current level, from 0 up to WavePerLevel. At WavePerLevel it
            /// stops rising, and the next spawn is the boss.
            /// </summary>
            public int CurrentWave;
        }

        /// <summary>
        /// Also used in TryActiveTutorial as the level at which the death tutorial becomes
        /// possible.
        /// </summary>
        public const int WavePerLevel = 10;

        private bool mInited = false;

        /// <summary>
        /// The side enemies spawn facing. Init sets it to 1, so the first spawn flips it to -1
        /// unless a wave was force-ended.
        /// </summary>
        private int mDirection = -1;

        /// <summary>
        /// Set when an enemy is removed on entering or leaving a boss fight, so the next spawn
        /// keeps the same direction instead of flipping.
        /// </summary>
        private bool mForceEndWave = false;

        /// <summary>
        /// True after the player leaves a boss fight at wave WavePerLevel. Normal enemies then
        /// spawn with no wave progress and a full progress bar, until OnEnterBoss clears it.
        /// </summary>
        private bool mRandomWave = false;

        /// <summary>
        /// Keeps the free booster popup to once per level while the highest level is below 4.
        /// </summary>
        private int mLastFreeBoosterLevel = -1;

        private float mCurrentRoundTime = 0f;

        public System.Action EventOnDirectionChange;

        public System.Action EventLevelUp;

        private List<EnemyLogic> mEnemyList = new List<EnemyLogic>();

        private GameObject mMap;

        private SpriteRenderer mMapFadeColor;

        private Vector3 mGroundPosition;

        private Cloth mCurrentCloth;

        private string mMapName = string.Empty;

        private LevelConfigFormula CurrentLevelConfig;

        /// <summary>
        /// Target alpha of the black map overlay, where 0 is clear and 1 is fully dark.
        /// </summary>
        private float mMapColorTarget = 0f;

        private float mCurrentMapColor = 0f;

        /// <summary>
        /// Until Time.time passes this value, SetMapColorTarget ignores new calls. OnRageChange
        /// writes the target without checking it.
        /// </summary>
        private float mLimitSetColorTime = 0.0f;

        private StageSaveData mData;

        private BasketConfig Config;

        public Cloth GetCurrentCloth()
        {
            return mCurrentCloth;
        }

        public Vector3 ClothPosition()
        {
            return mCurrentCloth.transform.position;
        }

        public LevelConfigFormula GetCurrentLevelConfig()
        {
            return CurrentLevelConfig;
        }

        public int CurrentDirection
        {
            get { return mDirection; }
        }

        public Vector3 GroundPosition
        {
            get { return mGroundPosition; }
        }

        public void Init()
        {
            Config = Resources.Load<BasketConfig>("Config/BasketConfig");

            CurrentLevelConfig = new LevelConfigFormula();
            CurrentLevelConfig.Level = mData.CurrentLevel;
            mDirection = 1;
            OnMapChange();

            OnExitBoss(true);

            SingletonMono<GameManager>.instance.EventOnRageChanged += OnRageChange;

            Singleton<ArtifactManager>.instance.EventOnPrestige += OnPrestige;

            mInited = true;
        }

        /// <summary>
        /// Stores 1 - c, so c = 1 gives a clear overlay and c = 0.3 gives alpha 0.7. A nonzero
        /// limitTime locks the target against further calls for that many seconds.
        /// </summary>
        public void SetMapColorTarget(float c, float limitTime = 0.0f)
        {
            if (mLimitSetColorTime > Time.time)
            {
                return;
            }

            mLimitSetColorTime = Time.time + limitTime;
            mMapColorTarget = (1f - c);
        }

        public float GetMapColorTarget()
        {
            return mMapColorTarget;
        }

        /// <summary>
        /// The brightness picked for each rage level is inverted into overlay alpha. For example,
        /// None gives 0 and Ultra gives 0.4, so higher rage darkens the map.
        /// </summary>
        public void OnRageChange(RageType _rage)
        {
            switch (_rage)
            {
                case RageType.None:
                    mMapColorTarget = 1f;
                    break;
                case RageType.Low:
                    mMapColorTarget = .9f;
                    break;
                case RageType.Medium:
                    mMapColorTarget = .8f;
                    break;
                case RageType.High:
                    mMapColorTarget = .7f;
                    break;
                case RageType.Ultra:
                    mMapColorTarget = .6f;
                    break;
            }

            mMapColorTarget = 1f - mMapColorTarget;
        }

        private void Update()
        {
            if (!mInited)
            {
                return;
            }

            // Adds up the time since the last spawn; it is moved into TotalPlaytime each time a
            // new enemy spawns.
            mCurrentRoundTime += Time.deltaTime;

            if (!Mathf.Approximately(mCurrentMapColor, mMapColorTarget))
            {
                // Each frame closes a Time.deltaTime * 4 share of the gap. At 60 fps that is about
                // 6.7%, so the fade eases out rather than moving at a fixed rate.
                mCurrentMapColor = Mathf.Lerp(mCurrentMapColor, mMapColorTarget, Time.deltaTime * 4);

                var fadeColor = Color.black;
                fadeColor.a = mCurrentMapColor;
                mMapFadeColor.color = fadeColor;
            }

            // Only one enemy is alive at a time, so an empty list means the last one died or was
            // removed and the next wave starts.
            if (mEnemyList.Count <= 0)
            {
                if (mForceEndWave)
                {
                    mForceEndWave = false;
                }
                else
                {
                    mDirection *= -1;
                }

                if (EventOnDirectionChange != null)
                {
                    EventOnDirectionChange();
                }

                //生成角色
                EnemyLogic enemy;

                Transform enemySpawnTransform = SingletonMono<GameManager>.instance.OptionalActionObject.transform;
                // The boss spawns only at the last wave and never during a random wave. The popup
                // for the first three highest levels is marked so it shows once per level.
                if (!mRandomWave && mData.CurrentWave == WavePerLevel)
                {

                    if (GetHighestLevel() < 4)
                    {
                        if (mLastFreeBoosterLevel != GetLevel())
                        {
                            mLastFreeBoosterLevel = GetLevel();
                            SingletonMono<PopupManager>.instance.Push("PopupFreeBooster", true);
                        }
                    }
                    else
                    {
                        SingletonMono<PopupManager>.instance.Push("PopupFreeBooster", null);
                    }

                    // Boss prefabs cycle over 8 variants: level 1 loads BossCharacter0, and level
                    // 9 loads BossCharacter0 again. The boss pays ten times the level reward.
                    enemy = Instantiate(
                        Resources.Load<EnemyLogic>(string.Concat("Prefabs/Basket/BossCharacter", (mData.CurrentLevel - 1) % 8)),
                        enemySpawnTransform);

                    enemy.Init(
                        mDirection,
                        CurrentLevelConfig.BossHP,
                        CurrentLevelConfig.Reward * 10,
                        true);

                    AFramework.SingletonUI<ActionMenu>.instance.BossTimerInfo.gameObject.SetActive(true);
                    AFramework.SingletonUI<ActionMenu>.instance.EnterBoss.gameObject.SetActive(false);
                    AFramework.SingletonUI<ActionMenu>.instance.ExitBoss.gameObject.SetActive(true);
                }
                else if (mData.CurrentWave == 3)
                {
                    // The mini boss at wave 3 uses one of two prefabs, with 2.2 times the enemy HP
                    // and 1.1 times the reward.
                    enemy = Instantiate(
                        Resources.Load<EnemyLogic>(string.Concat("Prefabs/Basket/MiniBossCharacter", Random.Range(0, 2))),
                        enemySpawnTransform);

                    enemy.Init(
                        mDirection,
                        CurrentLevelConfig.EnemyHP * 2.2f,
                        CurrentLevelConfig.Reward * 1.1f,
                        false);
                }
                else
                {
                    enemy = Instantiate(
                        Resources.Load<EnemyLogic>("Prefabs/Basket/EnemyCharacter"),
                        enemySpawnTransform);

                    enemy.Init(
                        mDirection,
                        CurrentLevelConfig.EnemyHP,
                        CurrentLevelConfig.Reward,
                        false);
                }

                TryActiveTutorial();

                mCurrentCloth = enemy.GetComponentInChildren<Cloth>();

                // Adds every cached sphere collider from both Ball and PetBall to the new enemy's
                // cloth, so both kinds of ball push it. Ball entries come first, and i keeps
                // counting into the PetBall range.
                var colliders = new ClothSphereColliderPair[Ball.sClothColliderCache.Length + PetBall.sClothColliderCache.Length];
                int i = 0;
                for (int j = 0; j < Ball.sClothColliderCache.Length; ++j)
                {
                    colliders[i] = new ClothSphereColliderPair(Ball.sClothColliderCache[j]);
                    ++i;
                }

                for (int j = 0; j < PetBall.sClothColliderCache.Length; ++j)
                {
                    colliders[i] = new ClothSphereColliderPair(PetBall.sClothColliderCache[j]);
                    ++i;
                }

                mCurrentCloth.sphereColliders = colliders;

                mEnemyList.Add(enemy);
                AFramework.SingletonUI<ActionMenu>.instance.LevelProgressText.text = "Lv" + "\n" + mData.CurrentLevel;

                if (mRandomWave)
                {
                    AFramework.SingletonUI<ActionMenu>.instance.LevelProgressImage.fillAmount = 1f;
                }
                else
                {
                    // The bar starts at 0.26 and fills the remaining 0.74 over the waves. Wave 0
                    // gives 0.26, wave 5 gives 0.63 and wave 10 gives 1.0.
                    AFramework.SingletonUI<ActionMenu>.instance.LevelProgressImage.fillAmount = Mathf.Clamp01(0.26f + mData.CurrentWave * 1.0f / WavePerLevel * 0.74f);
                    if (mData.CurrentWave == 0)
                    {
                        AFramework.SingletonUI<ActionMenu>.instance.ShowNewLevelFX();
                    }
                }

                Singleton<GameData>.instance.TotalPlaytime += mCurrentRoundTime;
                mCurrentRoundTime = 0f;
            }
        }

        public void ChangeLevel(int _level)
        {
            // Set to one below the target because LevelUp increments it. OnExitBoss(false) then
            // removes the current enemy without a popup, and the next spawn uses the new level.
            mData.CurrentLevel = _level - 1;
            LevelUp();

            OnExitBoss(false);
        }

        /// <summary>
        /// Resets the wave count, moves to the next level and applies it to the formulas. It also
        /// hides all boss UI before the tutorial, popup and map updates.
        /// </summary>
        private void LevelUp()
        {
            mData.CurrentWave = 0;
            mData.CurrentLevel++;

            CurrentLevelConfig.Level = mData.CurrentLevel;

            AFramework.SingletonUI<ActionMenu>.instance.BossTimerInfo.gameObject.SetActive(false);
            AFramework.SingletonUI<ActionMenu>.instance.EnterBoss.gameObject.SetActive(false);
            AFramework.SingletonUI<ActionMenu>.instance.ExitBoss.gameObject.SetActive(false);

            var reachNewHighestLevel = false;
            //更新最高分数
            if (mData.CurrentLevel > mData.HighestLevel)
            {
                mData.HighestLevel = mData.CurrentLevel;
                AFramework.Singleton<AchievementManager>.instance.AchievementSet(AchievementIndex.ReachLevel, mData.HighestLevel);
                reachNewHighestLevel = true;
            }

            // TryActiveTutorial returns true only for the death tutorial, so only that tutorial
            // suppresses the new highest level popup. The earlier tutorials still let the popup
            // through.
            if (!TryActiveTutorial())
            {
                if (reachNewHighestLevel)
                {
                    AFramework.SingletonMono<PopupManager>.instance.Push("PopupReachLevel", GetHighestLevel());
                }
            }

            OnMapChange();

            if (EventLevelUp != null)
            {
                EventLevelUp();
            }
        }

        /// <summary>
        /// Checks the tutorials in a fixed order and triggers the first one not yet completed.
        /// Returns false without doing anything while a tutorial is running.
        /// </summary>
        private bool TryActiveTutorial()
        {
            if (SingletonMono<AFramework.TutorialManager>.instance.OnTutorial)
            {
                return false;
            }

            System.Action<object[]>[] customEndTutorialAction;
            if (!SingletonMono<AFramework.TutorialManager>.instance.IsCompleteTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_App_ForceTap))
            {
                customEndTutorialAction = new System.Action<object[]>[2]{ 
                    null,
                    input => { SingletonMono<MainCharacter>.instance.ForceShootTutorial(); }
                };
                SingletonMono<AFramework.TutorialManager>.instance.TriggerTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_App_ForceTap, null, null, customEndTutorialAction);
            }
            else if (!SingletonMono<AFramework.TutorialManager>.instance.IsCompleteTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Game_ForceSwipe))
            {
                System.Action customBeginTutorialAction = () => { AFramework.SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None); };
                customEndTutorialAction = new System.Action<object[]>[1] {
                    input => { SingletonMono<ActionPhaseTouch>.instance.OnTutorialSwipe((float)input[0]); }
                };
                SingletonMono<AFramework.TutorialManager>.instance.TriggerTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Game_ForceSwipe, customBeginTutorialAction, null, customEndTutorialAction);
            }
            else if (!SingletonMono<AFramework.TutorialManager>.instance.IsCompleteTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Booster_AutoTap))
            {
                System.Action customBeginTutorialAction = () => { AFramework.SingletonUI<MainMenu>.instance.SelectTab(MainMenu.TabIndex.None); };
                customEndTutorialAction = new System.Action<object[]>[2]{
                    null,
                    input => { SingletonMono<MainCharacter>.instance.ForceHoldTutorial(); }
                };
                // Grants one Autotap booster first, so the tutorial has a booster to use.
                SingletonMono<BoosterManager>.instance.BuyBooster(ActionBoosterType.Autotap, 1, ItemGainReason.Tutorial);
                SingletonMono<AFramework.TutorialManager>.instance.TriggerTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Booster_AutoTap, customBeginTutorialAction, null, customEndTutorialAction);
            }
            else if (mData.CurrentLevel >= LevelManager.WavePerLevel
                && !SingletonMono<AFramework.TutorialManager>.instance.OnTutorial
                && !SingletonMono<AFramework.TutorialManager>.instance.IsCompleteTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Game_Death))
            {
                SingletonMono<AFramework.TutorialManager>.instance.TriggerTutorial((int)AFramework.TutorialManager.TutorialPart.TutorialPart_Game_Death, null, null, null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the current normal enemy and keeps the direction unchanged. It also turns off
        /// the random wave, so the next spawn at wave WavePerLevel is the boss.
        /// </summary>
        public void OnEnterBoss()
        {
            //强制删除小怪
            if (mEnemyList.Count > 0)
            {
                EnemyLogic enemy = mEnemyList[0];
                mEnemyList.Remove(enemy);
                Destroy(enemy.gameObject);

                mForceEndWave = true;
            }

            mRandomWave = false;
        }

        /// <summary>
        /// Removes the current enemy, normally the boss, and marks the wave as force-ended. With
        /// allowPopup, it offers one booster the player has not bought yet.
        /// </summary>
        public void OnExitBoss(bool allowPopup = true)
        {
            if (mEnemyList.Count > 0)
            {
                EnemyLogic enemy = mEnemyList[0];
                mEnemyList.Remove(enemy);
                Destroy(enemy.gameObject);

                mForceEndWave = true;
                if (allowPopup)
                {
                    GameData.ForeverBoosterType[] boosterTypes = new GameData.ForeverBoosterType[]{
						GameData.ForeverBoosterType.x2BossTime,
						GameData.ForeverBoosterType.x2Score};

                    // Starts at a random index and wraps around. With index 1, it checks x2Score
                    // before x2BossTime and pushes the first one not yet bought; if both are
                    // bought, no popup shows.
                    int index = Random.Range(0, boosterTypes.Length);
                    for (int counter = 0; counter < boosterTypes.Length; ++counter)
                    {
                        GameData.ForeverBoosterType boosterType = boosterTypes[(counter + index) % boosterTypes.Length];
                        if (!Singleton<GameData>.instance.IsBoughtForeverBooster(boosterType))
                        {
                            SingletonMono<PopupManager>.instance.Push("PopupBossFail", boosterType);
                            break;
                        }
                    }
                }
            }

            AFramework.SingletonUI<ActionMenu>.instance.BossTimerInfo.gameObject.SetActive(false);
            // The boss was not beaten, so normal enemies are spawned in a random wave and the
            // Enter Boss button is offered.
            if (mData.CurrentWave == WavePerLevel)
            {
                mRandomWave = true;
                AFramework.SingletonUI<ActionMenu>.instance.EnterBoss.gameObject.SetActive(true);
                AFramework.SingletonUI<ActionMenu>.instance.ExitBoss.gameObject.SetActive(false);
            }
            else
            {
                AFramework.SingletonUI<ActionMenu>.instance.EnterBoss.gameObject.SetActive(false);
                AFramework.SingletonUI<ActionMenu>.instance.ExitBoss.gameObject.SetActive(false);
            }
        }

        public void OnEnemyDead(EnemyLogic _enemy)
        {
            SingletonMono<MainCharacter>.instance.ForcePlayWinAnimation();

            bool isDiamond = false;
            // A mini boss drops 3 diamonds with probability (current level / highest level) / 15.
            // That is about 6.7% at the highest level and 1/30 at half of it. A diamond drop
            // replaces the gold reward.
            if (_enemy.IsMiniBoss && Random.Range(0f, 1f) < ((float)mData.CurrentLevel / (float)mData.HighestLevel) / 15f)
            {
                isDiamond = true;
                Singleton<GameData>.instance.AddDiamond(3);
            }
            else
            {
                var total = _enemy.Reward;
                //artifact
                var ratioArtifact = Singleton<ArtifactManager>.instance.GetTotalMultiplier(ArtifactManager.ArtifactBonusType.xEnemyGold);
                // The forever booster doubles the artifact multiplier, so the gold paid is the
                // reward times the doubled artifact multiplier.
                if (Singleton<GameData>.instance.IsBoughtForeverBooster(GameData.ForeverBoosterType.x2EnemyReward))
                {
                    ratioArtifact *= 2;
                }

                Singleton<GameData>.instance.AddGold(total * ratioArtifact);
            }

            if (mCurrentCloth != null)
            {
                SingletonUI<DunkMaster.MainMenu>.instance.AddRewardEffect(isDiamond, mCurrentCloth.transform.position);
            }

            // Removed before any level change so the next Update sees an empty list and spawns the
            // next enemy.
            mEnemyList.Remove(_enemy);

            if (_enemy.IsBoss)
            {
                LevelUp();
            }
            else if (!mRandomWave && mData.CurrentWave < WavePerLevel)
            {
                AFramework.SingletonUI<ActionMenu>.instance.ShowKillFX();
                mData.CurrentWave++;
            }

            Destroy(_enemy.gameObject);
        }

        /// <summary>
        /// Returns null when no enemy is alive. Otherwise it picks at random, though the list holds
        /// at most one enemy after each spawn.
        /// </summary>
        public EnemyLogic GetTarget()
        {
            if (mEnemyList.Count <= 0)
            {
                return null;
            }
            return mEnemyList[Random.Range(0, mEnemyList.Count)];
        }

        private void OnMapChange()
        {
            // Two levels share each map, and the cycle repeats every 8 levels. Levels 1 and 2 use
            // Map1, 7 and 8 use Map4, and 9 goes back to Map1.
            var mapname = "Map" + (Mathf.FloorToInt((float)(mData.CurrentLevel - 1) % 8f / 2f) + 1);
            if (mMapName != mapname)
            {
                mMapName = mapname;
                // The new map is instantiated before the old one is destroyed. A repeated map name
                // keeps the existing instance.
                var map = Instantiate(Resources.Load<GameObject>("Prefabs/Map/" + mMapName));
                if (mMap != null)
                {
                    Destroy(mMap);
                }
                mMap = map;
                SingletonMono<Chim>.instance.SetupPos(mapname);
            }

            // The ground position comes from the first Collider2D found under the map. The overlay
            // renderer is looked up by object name on every map change.
            mGroundPosition = mMap.GetComponentInChildren<Collider2D>().transform.position;

            mMapFadeColor = GameObject.Find("MapFadeColorObj").GetComponent<SpriteRenderer>();
        }

        public int GetLevel()
        {
            return mData.CurrentLevel;
        }

        public int GetHighestLevel()
        {
            return mData.HighestLevel;
        }

        private void OnPrestige()
        {
            // Set to 0 so that LevelUp brings the level to 1 and resets the formulas and map.
            mData.CurrentLevel = 0;
            mData.CurrentWave = 0;

            LevelUp();
            OnExitBoss(false);
        }

        public object GetData()
        {
            return mData;
        }

        public void RegisterSaveData()
        {
            Singleton<SaveGameManager>.instance.RegisterMandatoryData("stage", this);
        }

        /// <summary>
        /// Empty data starts a new save at level 1, highest level 1 and wave 0.
        /// </summary>
        public void SetData(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                mData = new StageSaveData();
            }
            else
            {
                mData = JsonUtility.FromJson<StageSaveData>(data);
            }
        }

        /// <summary>
        /// Turns a level number into enemy HP, boss HP and reward, each stored as
        /// AFramework.BigInteger.
        /// </summary>
        public class LevelConfigFormula
        {
            public AFramework.BigInteger EnemyHP;

            public AFramework.BigInteger BossHP;

            public AFramework.BigInteger Reward;

            private ExpressionParser mHPParser;

            private ExpressionParser mRewardParser;

            public LevelConfigFormula()
            {
                mHPParser = new ExpressionParser();
                // Level is bound as a function that reads _Level, so each evaluation uses the
                // level set at that time.
                mHPParser.AddConst("Level", new System.Func<AFramework.BigInteger>(() => _Level));
                mRewardParser = new ExpressionParser();
                mRewardParser.AddConst("Level", new System.Func<AFramework.BigInteger>(() => _Level));
            }

            private int _Level;

            public int Level
            {
                get
                {
                    return _Level;
                }
                set
                {
                    _Level = value;
                    // Levels 1 and below use fixed values, 100 enemy HP, 800 boss HP and 200
                    // reward, and skip the parser.
                    if (_Level <= 1)
                    {
                        EnemyHP = 100;
                        BossHP = 800;
                        Reward = 200;
                    }
                    else
                    {
                        // Above level 1, each value grows as a fixed base raised to Level - 1,
                        // multiplied by the level. The bases are 1.55 for enemy HP, 1.62 for boss
                        // HP and 1.8 for the reward.
                        EnemyHP = mHPParser.EvaluateExpression("100*(1.55^(Level-1))*(Level)*(1+10/Level)").Value;
                        BossHP = mHPParser.EvaluateExpression("100*(1.62^(Level-1))*(Level*10)*(1+0.3/Level)").Value;
                        Reward = mRewardParser.EvaluateExpression("200*(1.8^(Level-1))*(Level)").Value;
                    }
                }
            }
        }
    }
}
