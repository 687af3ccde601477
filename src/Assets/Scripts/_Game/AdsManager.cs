/*
 * Shows the ad network's banner at start and rewarded videos on request, and tells the caller how
 * each video ended. Only finished videos add to the saved watch count and raise AdsViewedEvent.
 * SetData must run before the count is read.
 */
using System;
using AdNetwork;
using AFramework;
using UnityEngine;

namespace DunkMaster
{
	/// <summary>Rewarded videos and the banner of the ad network; counts the videos watched.</summary>
	public class AdsManager : SingletonMono<AdsManager>, ISaveData
	{
		public enum AdsVideoEndError
		{
			None,
			NotReady,
			Skipped,
		}

		[Serializable]
		public class AdsSaveData
		{
			public int SAVE_VERSION = 1;
			public int TotalAdsViewed;
		}

		AdsSaveData mData;

		public Action AdsViewedEvent;

		public int TotalAdsViewed { get { return mData.TotalAdsViewed; } }

		public object GetData()
		{
			return mData;
		}

		public void RegisterSaveData()
		{
			Singleton<SaveGameManager>.instance.RegisterMandatoryData("ads", this);
		}

		public void SetData(string data)
		{
			if (string.IsNullOrEmpty(data))
				mData = new AdsSaveData();
			else
				mData = JsonUtility.FromJson<AdsSaveData>(data);
		}

		void Start()
		{
			// The network reports whether the banner is shown, and GameManager adjusts its layout
			// to that.
			Advertisement.ShowBanner(shown => SingletonMono<GameManager>.instance.ToggleAdsBanner(shown));
		}

		public bool IsVideoAvaiable()
		{
			return Advertisement.IsRewardedVideoReady();
		}

		public void ShowVideo(Action<AdsVideoEndError> onVideoEnd)
		{
			if (!IsVideoAvaiable())
			{
				// An unready video reports NotReady right away, without calling the network.
				onVideoEnd(AdsVideoEndError.NotReady);
				return;
			}

			Advertisement.ShowRewardedVideo(finished =>
			{
				// The caller hears the result before the count rises, so a handler that reads
				// TotalAdsViewed still sees the old value.
				onVideoEnd(finished ? AdsVideoEndError.None : AdsVideoEndError.Skipped);
				if (finished)
				{
					mData.TotalAdsViewed++;
					if (AdsViewedEvent != null)
						AdsViewedEvent();
				}
			});
		}
	}
}
