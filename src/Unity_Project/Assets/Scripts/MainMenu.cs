/*
 * Runs the main menu bar. Its four bottom buttons open and close the character, ball, shop and
 * artifact panels, and its top bar shows the currencies or prestige points. Start subscribes to
 * level, prestige, artifact, tutorial and currency events, then sets the first lock state of the
 * buttons. SelectTab switches panels and tells the game manager when the menu opens or closes. The
 * menu also plays effects: currency icons that fly to the top bar, in UI space or world space, and
 * a fixed cache of upgrade particles that is created by InitUpgradeEffect and reused by
 * SpawnUpgradeEffect.
 */
using UnityEngine;
using System.Collections;
using AFramework;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;

namespace DunkMaster
{
    public class MainMenu : SingletonUI<MainMenu>
    {
        /// <summary>
        /// None is -1, so the other values double as indices 0 to 3 into mTabButtons and mTabs, and
        /// NUM equals the tab count.
        /// </summary>
        public enum TabIndex
        {
            None = -1,
            MCTab,
            BallTab,
            ShopTab,
            ArtifactTab,
            NUM
        }

        public Button SettingButton;
        public Button AchievementButton;
        public Button PrestigeButton;
        
        public Image DiamondIcon;
        public Text DiamondAmount;
        public Image GoldIcon;
        public Text GoldAmount;
        public Text PrestigeAmount;

        public PooledObject FlyingCurrenyPrefab;

        public Image PrestigeEffect;
        [Header("Boost")]
        public BoostButton[] BoostButton;

        [Header("Tab")]
        public MainCharacterTab MainCharacterTab;
        public BallTab BallTab;
        public ShopTab ShopTab;
        public ArtifactTab ArtifactTab;

        [Header("Bottom Bar")]
        public TabButton MainCharacterButton;
        public TabButton BallButton;
        public TabButton ShopButton;
        public TabButton ArtifactButton;

        [Header("GrayScale Material")]
        public Material UIGrayScaleMaterial;

        [Header("Notice")]
        public GameObject AchievementNotice;

        /// <summary>
        /// Starting at None means the first SelectTab call counts as opening the menu.
        /// </summary>
        private TabIndex mCurrentTab = TabIndex.None;
        private TabButton[] mTabButtons;
        private GameObject[] mTabs;
        
        /// <summary>
        /// These are static, so every MainMenu shares one effect cache and one holder. Each call to
        /// InitUpgradeEffect replaces them.
        /// </summary>
        private static GameObject[] sUpgradeEffects;
        private static GameObject sEffectHolder;

        public TabIndex CurrentTab
        {
            get
            {
                return mCurrentTab;
            }
        }

        void Start()
        {
            SingletonMono<LevelManager>.instance.EventLevelUp += RefreshPrestigeInfo;
            Singleton<ArtifactManager>.instance.EventOnPrestige += RefreshPrestigeInfo;
            Singleton<ArtifactManager>.instance.EventOnArtifactUpdated += RefreshPrestigeInfo;
            SingletonMono<TutorialManager>.instance.OnTutorialEvent += OnTutorialUpdate;

            SettingButton.onClick.AddListener(() =>
            {
                SingletonMono<PopupManager>.instance.Push("PopupSetting");
            });

            AchievementButton.onClick.AddListener(() =>
            {
                SingletonMono<PopupManager>.instance.Push("PopupAchievement");
            });

            // The order of both arrays must match TabIndex, because SelectTab indexes them with
            // the enum value.
            mTabButtons = new TabButton[] { MainCharacterButton, BallButton, ShopButton, ArtifactButton };

            mTabs = new GameObject[] { MainCharacterTab.gameObject, BallTab.gameObject, ShopTab.gameObject, ArtifactTab.gameObject };

            MainCharacterButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectTab(TabIndex.MCTab);
            });

            MainCharacterButton.NewIcon.gameObject.SetActive(false);

            ShopButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectTab(TabIndex.ShopTab);
            });

            ShopButton.NewIcon.gameObject.SetActive(false);

            BallButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectTab(TabIndex.BallTab);
            });

            BallButton.NewIcon.gameObject.SetActive(false);

            ArtifactButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Prestige info is refreshed before the artifact panel opens, so its values are
                // current even without a recent event.
                RefreshPrestigeInfo();
                SelectTab(TabIndex.ArtifactTab);
            });

            PrestigeButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SingletonMono<PopupManager>.instance.Push("PopupPrestige");
            });

            ArtifactButton.NewIcon.gameObject.SetActive(false);

            PrestigeEffect.gameObject.SetActive(false);

            PrestigeButton.gameObject.SetActive(false);

            // The currency counters and the prestige counter are shown in turns, depending on
            // whether the prestige button is visible.
            GoldAmount.transform.parent.gameObject.SetActive(!PrestigeButton.gameObject.activeSelf);
            DiamondAmount.transform.parent.gameObject.SetActive(!PrestigeButton.gameObject.activeSelf);
            PrestigeAmount.transform.parent.gameObject.SetActive(PrestigeButton.gameObject.activeSelf);

            Singleton<GameData>.instance.EventOnDiamondChange += UpdateGameDataUI;
            Singleton<GameData>.instance.EventOnGoldChange += UpdateGameDataUI;

            // Keeps 30 flying-currency objects ready for AddRewardEffect, whose bursts take them
            // from this pool.
            ObjectPool.CachePool(FlyingCurrenyPrefab, 30);

            // Sets the first locked or unlocked state with id 0. Buttons unlock here only if their
            // tutorial is already complete or has id 0.
            OnTutorialUpdate(0, TutorialManager.ETutorialEventTrigger.StartTutorial);
        }

        /// <summary>
        /// The button's array position becomes the booster type, so BoostButton must be ordered
        /// like ActionBoosterType.
        /// </summary>
        public void InitBoosterUI()
        {
            for (int i = 0; i < BoostButton.Length; ++i)
            {
                BoostButton[i].InitUI((ActionBoosterType)i);
            }
        }

        /// <summary>
        /// Choosing the open tab again closes it. The else branch calls SelectTab(None), which
        /// hides the panel and calls OnHideMenu. Going from None to a tab calls OnShowMenu, but
        /// moving from one open tab to another calls neither. Calling it with None while nothing is
        /// open still calls OnHideMenu again.
        /// </summary>
        public void SelectTab(TabIndex index)
        {
            if (index != mCurrentTab)
            {
                if (mCurrentTab != TabIndex.None)
                {
                    mTabButtons[(int)mCurrentTab].BGImage.enabled = false;
                    mTabs[(int)mCurrentTab].SetActive(false);
                }
                else
                {
                    SingletonMono<GameManager>.instance.OnShowMenu();
                }

                mCurrentTab = index;

                if (mCurrentTab != TabIndex.None)
                {
                    mTabButtons[(int)mCurrentTab].BGImage.enabled = true;
                    mTabs[(int)mCurrentTab].SetActive(true);
                }
            }
            else
            {
                if (index != TabIndex.None)
                {
                    SelectTab(TabIndex.None);
                    return;
                }
            }

            if (mCurrentTab == TabIndex.None)
            {
                SingletonMono<GameManager>.instance.OnHideMenu();
            }

            // The prestige button appears only on the artifact tab. While it is visible, the gold
            // and diamond counters are hidden.
            PrestigeButton.gameObject.SetActive(mCurrentTab == TabIndex.ArtifactTab);

            GoldAmount.transform.parent.gameObject.SetActive(!PrestigeButton.gameObject.activeSelf);
            DiamondAmount.transform.parent.gameObject.SetActive(!PrestigeButton.gameObject.activeSelf);
            PrestigeAmount.transform.parent.gameObject.SetActive(PrestigeButton.gameObject.activeSelf);
        }

        public void UpdateGameDataUI()
        {
            DiamondAmount.text = Singleton<GameData>.instance.GetCurrentDiamond().ToDisplayString(true);
            GoldAmount.text = Singleton<GameData>.instance.GetCurrentGold().ToDisplayString(true);
        }

        /// <summary>
        /// The loop runs for i from 0 to 5, which starts six coroutines. With _parent null, the
        /// icons are attached to the menu.
        /// </summary>
        public void AddRewardEffectUI(bool _isDiamond, Vector3 _startPos, Transform _parent = null)
        {
            for (int i = 0; i <= 5; ++i)
            {
                StartCoroutine(CRAddDiamondGoldCollectEffectUI(_startPos, 0.6f, _isDiamond, _parent));
            }
        }

        IEnumerator CRAddDiamondGoldCollectEffectUI(Vector3 startPos, float duration, bool isDiamond, Transform _parent = null)
        {
            // A random delay of up to 0.4 s spreads the six icons out instead of launching them
            // together.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.4f));

            Vector3 endPos = GoldIcon.transform.position;
            // The curve passes through a random point up to 100 units from the start in x and y.
            // This makes each icon take a different arc.
            Vector3 mediatePos = startPos + new Vector3(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), 0f);

            if (isDiamond)
            {
                endPos = DiamondIcon.transform.position;
            }

            Vector3[] path = new Vector3[] { startPos, mediatePos, endPos };

            // Clones the top-bar icon and gives it a centered pivot and anchors at 60 by 60, so it
            // positions by its middle wherever it is attached.
            GameObject go = Instantiate<GameObject>(isDiamond ? DiamondIcon.gameObject : GoldIcon.gameObject);
            go.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            go.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
            go.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
            if (_parent != null)
            {
                go.transform.SetParent(_parent, true);
            }
            else
            {
                go.transform.SetParent(gameObject.transform, true);
            }
            go.transform.position = startPos;
            go.transform.localScale = gameObject.transform.localScale * 1.1f;
            // The flight takes 0.6 to 0.72 s for the 0.6 s passed in. The clone is destroyed when
            // it lands.
            go.transform.DOPath(path, duration * UnityEngine.Random.Range(1f, 1.2f), PathType.CatmullRom)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    Destroy(go);
                });
        }

        public void AddRewardEffect(bool _isDiamond, Vector3 _startPos)
        {
            for (int i = 0; i <= 5; ++i)
            {
                StartCoroutine(CRAddDiamondGoldCollectEffect(_startPos, 0.6f, _isDiamond));
            }
        }

        IEnumerator CRAddDiamondGoldCollectEffect(Vector3 startPos, float duration, bool isDiamond)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.4f));

            // The icon's UI position is passed to ScreenToWorldPoint as screen coordinates. z is
            // set to -2, and the start uses the same z so the path stays on one plane.
            Vector3 endPos = Camera.main.ScreenToWorldPoint(isDiamond ? DiamondIcon.transform.position : GoldIcon.transform.position);
            endPos.z = -2;

            startPos.z = endPos.z;

            // The offset is up to 1 unit, since this path is in world units, not UI units.
            Vector3 mediatePos = startPos + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f);

            Vector3[] path = new Vector3[] { startPos, mediatePos, endPos };

            var currencyInstance = ObjectPool.GetPool(FlyingCurrenyPrefab).GetObject();
            currencyInstance.GetComponent<SpriteRenderer>().sprite = isDiamond? DiamondIcon.sprite : GoldIcon.sprite;

            currencyInstance.transform.position = startPos;
            // The z scale of 0 is fine for a flat sprite. Each instance is returned to the pool
            // instead of being destroyed.
            currencyInstance.transform.localScale = new Vector3(0.3f, 0.3f, 0f) * 1.1f;
            currencyInstance.transform.DOPath(path, duration * UnityEngine.Random.Range(1f, 1.2f), PathType.CatmullRom)
                .SetEase(Ease.InQuad)
                .OnComplete(() =>
                {
                    currencyInstance.ReturnToPool();
                });
        }

        void RefreshPrestigeInfo()
        {
            // Prestige can be pressed only when it would give at least one artifact bonus.
            PrestigeButton.interactable = Singleton<ArtifactManager>.instance.GetPrestigeBonusArtifact() > 0;
            PrestigeAmount.text = Singleton<ArtifactManager>.instance.GetArtifactPoint().ToString();
        }

        void Update()
        {
            // Checked every frame, so the damage-upgrade tutorial starts once no other tutorial is
            // running and the player can first afford an upgrade.
            if (!SingletonMono<TutorialManager>.instance.OnTutorial
                && !SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)Tutorial.EType.UpgradeDamage)
                && MainCharacterTab.MCDamage.UpgradeButton.interactable)
            {
                SingletonMono<TutorialManager>.instance.TriggerTutorial((int)Tutorial.EType.UpgradeDamage);
            }
        }

        /// <summary>
        /// Runs on each tutorial event and once from Start. The lock branches leave the button
        /// material unchanged, while unlocking clears it so the button's default look returns.
        /// </summary>
        void OnTutorialUpdate(int id, TutorialManager.ETutorialEventTrigger trigger)
        {
            //Main Character/Shop/Ball Tab
            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)Tutorial.EType.UpgradeDamage)
                || (trigger == TutorialManager.ETutorialEventTrigger.StartTutorial && id == (int)Tutorial.EType.UpgradeDamage))
            {
                MainCharacterButton._Button.interactable = true;
                BallButton._Button.interactable = true;
                ShopButton._Button.interactable = true;

                MainCharacterButton._Button.targetGraphic.material = null;
                BallButton._Button.targetGraphic.material = null;
                ShopButton._Button.targetGraphic.material = null;
            }
            else
            {
                MainCharacterButton._Button.interactable = false;
                BallButton._Button.interactable = false;
                ShopButton._Button.interactable = false;
            }

            if (SingletonMono<TutorialManager>.instance.IsCompleteTutorial((int)Tutorial.EType.UnlockArtifact)
                || (trigger == TutorialManager.ETutorialEventTrigger.StartTutorial && id == (int)Tutorial.EType.UnlockArtifact))
            {
                ArtifactButton._Button.interactable = true;
                ArtifactButton._Button.targetGraphic.material = null;
            }
            else
            {
                ArtifactButton._Button.interactable = false;
            }
        }

        /// <summary>
        /// Must run before SpawnUpgradeEffect, which reads sUpgradeEffects. The copies are created
        /// inactive, because inactive means free.
        /// </summary>
        public void InitUpgradeEffect(int cacheNum)
        {
            sEffectHolder = gameObject;

            var UpgradeEffectPrefab = Resources.Load<GameObject>("Prefabs/Effect/UpgradeEffectUI");

            sUpgradeEffects = new GameObject[cacheNum];

            for(int count = 0; count < cacheNum; count++)
            {
                sUpgradeEffects[count] = Instantiate<GameObject>(UpgradeEffectPrefab, sEffectHolder.transform);
                sUpgradeEffects[count].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the first inactive copy. If all cacheNum copies are busy, nothing is spawned.
        /// </summary>
        public void SpawnUpgradeEffect(Vector3 positon)
        {
            for(int count = 0; count < sUpgradeEffects.Length; count++)
            {
                if(!sUpgradeEffects[count].gameObject.activeSelf)
                {
                    GameObject _upgradeEffect = sUpgradeEffects[count];
                    _upgradeEffect.SetActive(true);
                    _upgradeEffect.transform.position = positon;
                    var _particleEffect = _upgradeEffect.GetComponent<ParticleSystem>();
                    _particleEffect.Play();

                    StartCoroutine(CRWaitParticleEffect(_particleEffect));

                    break;
                }
            }
        }

        /// <summary>
        /// Once the particle system stops, its object is deactivated, which marks that copy as free
        /// for SpawnUpgradeEffect.
        /// </summary>
        IEnumerator CRWaitParticleEffect(ParticleSystem _particleEffect)
        {
            yield return new WaitUntil(() => _particleEffect.isStopped);
            _particleEffect.gameObject.SetActive(false);
        }
    }
}
