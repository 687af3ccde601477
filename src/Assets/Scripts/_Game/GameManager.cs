using UnityEngine;
using AFramework;
using DunkMaster;

namespace DunkMaster
{
	public class GameManager : SingletonMono<GameManager>
	{
        public GameObject CameraHolder;
        public GameObject OptionalActionObject;

        [Header("Ads Banner")]
        public RectTransform UICanvas;
        public RectTransform AdsCanvas;

        const float BannerSize = 120;

        int rangeStep = 0, prevRangeStep = 0;
       

        float fillAmount = 0, prevFillAmount = 0;
        float progressBarDecreaseSpeed = 0.1f;
        float progressBarTapFillValue = 0.05f;

        public System.Action<RageType> EventOnRageChanged;
        private ShopConfig mShopConfig;

        private bool mInited;

        private bool mSaveInInterrupt;

        private bool mAdsBannerStatus;

        private static PooledParticleObject sSkinChangeEffectPrefab = null;
        public RageType RageValue { get { return (RageType)rangeStep; } }

        public bool IsPauseAction { get { return SingletonUI<MainMenu>.instance.CurrentTab != MainMenu.TabIndex.None || SingletonMono<PopupManager>.instance.IsShow(); } }

        public ShopConfig ShopTabConfig {  get { return mShopConfig; } }

		void Start()
		{
            Camera.main.orthographicSize = (float)Screen.height/ (float) Screen.width * 3.125f;
            QualitySettings.vSyncCount = 2;
            Application.targetFrameRate = 30;
            SingletonMono<TutorialManager>.instance.RegisterSaveData();
            Singleton<GameData>.instance.RegisterSaveData();
            SingletonMono<MainCharacter>.instance.RegisterSaveData();
            SingletonMono<LevelManager>.instance.RegisterSaveData();
            SingletonMono<BoosterManager>.instance.RegisterSaveData();
            SingletonMono<Cat>.instance.RegisterSaveData();
            Singleton<AchievementManager>.instance.RegisterSaveData();
            Singleton<ArtifactManager>.instance.RegisterSaveData();
            Singleton<DailyRewardManager>.instance.RegisterSaveData();
            SingletonMono<AdsManager>.instance.RegisterSaveData();
            SingletonMono<SoundManager>.instance.RegisterSaveData();
            SingletonMono<OfflineGold>.instance.RegisterSaveData();
            SingletonMono<BallSkinManager>.instance.RegisterSaveData();
            Singleton<SaveGameManager>.instance.Load(true, true);

            mShopConfig = Resources.Load<ShopConfig>("Config/ShopConfig");
            Singleton<AchievementManager>.instance.Init();
            Singleton<ArtifactManager>.instance.Init();
            Singleton<DailyRewardManager>.instance.Init();
            SingletonMono<BoosterManager>.instance.Init();
            SingletonMono<OfflineGold>.instance.Init();
            SingletonMono<BallSkinManager>.instance.Init();

            SingletonMono<Cat>.instance.Init();
            SingletonMono<MainCharacter>.instance.Init();
            SingletonMono<LevelManager>.instance.Init();

            Ball.InitCache(50);
            PetBall.InitCache(3);
            FlyingDamage.InitCache(20);
            TapEffect.InitCache(30);
            InitSkinChangeEffectCache(5);
            SingletonUI<MainMenu>.instance.InitUpgradeEffect(8);
            SingletonMono<FairyChest>.instance.FairyStatus = true;

            SingletonMono<SoundManager>.instance.PlayMusic(SoundManager.SOUND_MUSIC.MENU);

            SingletonUI<MainMenu>.instance.UpdateGameDataUI();

            mInited = true;

            Singleton<DailyRewardManager>.instance.CheckReward();
        }
		
		void Update ()
		{
            if (!this.IsPauseAction)
            {
                fillAmount = Mathf.Clamp(fillAmount, 0.07f, 1f);
                if (prevFillAmount < fillAmount)
                {
                    if (fillAmount >= 1 && rangeStep < 4)
                    {
                        prevRangeStep = rangeStep;
                        rangeStep = 4;
                    }
                    else if (fillAmount >= 0.75 && rangeStep < 3)
                    {
                        prevRangeStep = rangeStep;
                        rangeStep = 3;
                    }
                    else if (fillAmount >= 0.5 && rangeStep < 2)
                    {
                        prevRangeStep = rangeStep;
                        rangeStep = 2;
                    }
                    else if (fillAmount >= 0.25 && rangeStep < 1)
                    {
                        prevRangeStep = rangeStep;
                        rangeStep = 1;
                    }
                }
                else if (fillAmount <= 0.07f && rangeStep == 1)
                {
                    prevRangeStep = rangeStep;
                    rangeStep = 0;
                }
                else if (fillAmount < 0.25 && rangeStep == 2)
                {
                    prevRangeStep = rangeStep;
                    rangeStep = 1;
                }
                else if (fillAmount < 0.50 && rangeStep == 3)
                {
                    prevRangeStep = rangeStep;
                    rangeStep = 2;
                }
                else if (fillAmount < 0.75 && rangeStep == 4)
                {
                    prevRangeStep = rangeStep;
                    rangeStep = 3;
                }

                if (prevRangeStep != rangeStep)
                {
                    prevRangeStep = rangeStep;
                    if (EventOnRageChanged != null)
                    {
                        EventOnRageChanged(RageValue);
                    }
                }

                prevFillAmount = fillAmount;
                fillAmount -= progressBarDecreaseSpeed * Time.unscaledDeltaTime;
            }

            if (rangeStep >= 3 && !SingletonMono<CameraShake>.instance.IsShaking())
            {
                SingletonMono<CameraShake>.instance.Shake(0.01f, 1f);
            }
		}

        public void OnNormalTouch(Vector2 pos)
        {
            fillAmount += progressBarTapFillValue;

            Singleton<AchievementManager>.instance.AchievementAdd(AchievementIndex.TapMaster, 1);

            if (SingletonMono<ActionPhaseTouch>.instance.IsHold && SingletonMono<BoosterManager>.instance.IsBoosterActived(ActionBoosterType.Autotap))
                return;
            var target = SingletonMono<LevelManager>.instance.GetTarget();

            if (target == null)
                return;
            if (!target.CanTarget) return;
            
            SingletonMono<MainCharacter>.instance.DealDamage(pos, true);
        }

        public void OnDealDamage(BigInteger _damage)
        {
            var target = SingletonMono<LevelManager>.instance.GetTarget();

            if (target == null)
                return;
            if (!target.CanTarget) return;

            target.ApplyDamage(_damage);
        }

        void OnApplicationPause(bool pauseStatus)
        {
#if !UNITY_WEBGL
			if (pauseStatus && mInited && !mSaveInInterrupt)
			{
				mSaveInInterrupt = true;
				
				Singleton<SaveGameManager>.instance.Save(true, true);
				
			}
			if (!pauseStatus)
			{
				mSaveInInterrupt = false;
			}
#endif
        }


        void OnApplicationFocus(bool focusStatus)
        {
#if !UNITY_WEBGL
			if (!focusStatus && mInited && !mSaveInInterrupt)
			{
				mSaveInInterrupt = true;
				
				Singleton<SaveGameManager>.instance.Save(true, true);
			}
			if (focusStatus)
			{
				mSaveInInterrupt = false;
			}
#endif
        }

        // When you QUIT app
        void OnApplicationQuit()
        {
            if (!mSaveInInterrupt)
            {
                mSaveInInterrupt = true;

                Singleton<SaveGameManager>.instance.Save(true, true);
            }

        }

        public bool CheckInternet(bool hasPopup = true)
        {
            var hasInternet = Utility.HasInternet();
            if (!hasInternet && hasPopup)
            {
                SingletonMono<PopupManager>.instance.Push("PopupOk", "Ooops", "No Internet");
            }
            return hasInternet;
        }

        public bool CheckAds(bool hasPopup = true)
        {
            bool isVideoAvaiable = SingletonMono<AdsManager>.instance.IsVideoAvaiable();
            if (!isVideoAvaiable && hasPopup)
            {
                SingletonMono<PopupManager>.instance.Push("PopupOk", "Ooops", "No ads available");
            }

            return isVideoAvaiable;
        }

        public void OnShowMenu()
        {
            Vector3 camPos = CameraHolder.transform.position;

            float screenRate = 960 / ((float)Screen.width / Screen.height);
            float customRate = (900 + (mAdsBannerStatus ? BannerSize : 0)) / screenRate;
            camPos.y = SingletonMono<LevelManager>.instance.GroundPosition.y - (customRate - 0.5f) * Camera.main.orthographicSize * 2f;
            CameraHolder.transform.position = camPos;
            SingletonUI<ActionMenu>.instance.gameObject.SetActive(false);
        }
        public void OnHideMenu()
        {
            Vector3 camPos = CameraHolder.transform.position;
            camPos.y = 0;
            CameraHolder.transform.position = camPos;
            SingletonUI<ActionMenu>.instance.gameObject.SetActive(true);
        }

        public bool AdsBannerStatus { get { return mAdsBannerStatus; } }

        public void ToggleAdsBanner(bool _enable)
        {
            mAdsBannerStatus = _enable;
            if(_enable)
            {
                UICanvas.offsetMin = new Vector2(UICanvas.offsetMin.x, BannerSize);
                AdsCanvas.sizeDelta = new Vector2(AdsCanvas.sizeDelta.x, BannerSize);
            }
            else
            {
                UICanvas.offsetMin = new Vector2(UICanvas.offsetMin.x, 0);
                AdsCanvas.sizeDelta = new Vector2(AdsCanvas.sizeDelta.x, 0);
            }
        }

        public void InitSkinChangeEffectCache(int cacheNum)
        {
            sSkinChangeEffectPrefab = Resources.Load<PooledParticleObject>("Prefabs/Effect/SkinChangeEffect");
            ObjectPool.CachePool(sSkinChangeEffectPrefab, cacheNum);
        }

        public void SpawnSkinChangeEffect(Vector3 _position)
        {
            PooledParticleObject obj = ObjectPool.GetPool(sSkinChangeEffectPrefab).GetObject() as PooledParticleObject;
            obj.StartEffect();
            obj.transform.position = _position + new Vector3(0, 0, -0.1f);
        }

        
    }
}
