// Stand-in for the Yumi mediation ad SDK, the ad network. Loads finish on a later frame, as a network's
// do; the banner loads, shows and hides; an interstitial or rewarded video is ready once loaded, shows at
// once, reports opening, reward and close in order, then loads again. It prints what it shows.
using System;
using UnityEngine;
using YumiMediationSDK.Common;

namespace YumiMediationSDK.Common
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }
}

namespace YumiMediationSDK.Api
{
    public enum AdOptionViewPosition { TOP_LEFT, TOP_RIGHT, BOTTOM_LEFT, BOTTOM_RIGHT }
    public enum YumiAdPosition { TOP, BOTTOM }

    public class YumiBannerViewOptions
    {
        public YumiAdPosition adPosition;
    }

    public class YumiBannerViewOptionsBuilder
    {
        public YumiBannerViewOptions Build() => new();
    }

    /// <summary>The app's SDK settings: no ids are configured here.</summary>
    public static class YumiMediationSDKSetting
    {
        public static string GetGameVersion => "";
        public static bool GetAutomaticAdaptionBanner => false;
        public static string ChannelId() => "";
        public static string RewardVideoPlacementId() => "";
        public static string InterstitialPlacementId() => "";
        public static string BannerPlacementId() => "";
    }

    public class YumiBannerView
    {
        private readonly YumiAdPosition position;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClick;

        public YumiBannerView(string placementId, string channelId, string versionId, YumiBannerViewOptions options) => position = options.adPosition;

        public void LoadAd() => Host.Post(() =>
        {
            Debug.Log($"[Yumi] banner loaded, shown at the {position}");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        });

        public void Show() => Debug.Log($"[Yumi] banner shown at the {position}");
        public void Hide() => Debug.Log("[Yumi] banner hidden");
    }

    public class YumiInterstitialAd
    {
        private bool ready, destroyed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;

        public YumiInterstitialAd(string placementId, string channelId, string versionId) => Load();

        private void Load() => Host.Post(() =>
        {
            if (destroyed) return;
            ready = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        });

        public bool IsReady() => ready;
        public void Destroy() => destroyed = true;

        public void Show()
        {
            if (!ready) throw new InvalidOperationException("No interstitial is loaded.");
            ready = false;
            Debug.Log("[Yumi] interstitial shown, then closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
            Load();
        }
    }

    public class YumiRewardVideoAd
    {
        private static YumiRewardVideoAd instance;
        private bool ready;
        public static YumiRewardVideoAd Instance => instance ??= new YumiRewardVideoAd();
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStartPlaying;
        public event EventHandler<EventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(string placementId, string channelId, string versionId) => Host.Post(() => ready = true);
        public bool IsReady() => ready;

        /// <summary>
        /// All four events fire within this call; a real video raises them over its playing time.
        /// </summary>
        public void Play()
        {
            if (!ready) throw new InvalidOperationException("No rewarded video is loaded.");
            ready = false;
            Debug.Log("[Yumi] rewarded video played to the end");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStartPlaying?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
            LoadAd("", "", "");
        }
    }

    public class YumiDebugCenter
    {
        public void PresentYumiMediationDebugCenter(string bannerId, string interstitialId, string videoId, string nativeId, string channelId, string versionId) =>
            Debug.Log("[Yumi] debug center shown");
    }
}
