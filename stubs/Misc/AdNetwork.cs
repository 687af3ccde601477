// Stand-in for the ad network SDK behind AdsManager: a rewarded video that is ready and plays to
// its end, and a banner. VideoAvailable = false (a setting, or a test's call) makes no video available.
using System;

namespace AdNetwork
{
    public static class Advertisement
    {
        public static bool VideoAvailable = true;
        public static bool BannerShown { get; private set; }

        public static bool IsRewardedVideoReady() { return VideoAvailable; }

        /// <summary>Plays the rewarded video; the callback says whether it was watched to the end.</summary>
        public static void ShowRewardedVideo(Action<bool> onFinished) { onFinished(VideoAvailable); }

        /// <summary>Loads and shows the banner; the callback says whether it is shown.</summary>
        public static void ShowBanner(Action<bool> onLoaded) { BannerShown = true; onLoaded(true); }
        public static void HideBanner() { BannerShown = false; }
    }
}
