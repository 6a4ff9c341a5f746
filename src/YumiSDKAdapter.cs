#if yumi
using UnityEngine;
using YumiMediationSDK.Api;
using YumiMediationSDK.Common;
using Utilities;

public class YumiSDKAdapter : AdAdapter
{
    [SerializeField] private bool viewLog;

    [SerializeField] private float deltaVideoStateUpdate = .5F;

    private string BannerPlacementId = "";
    private string RewardedVideoPlacementId = "";
    private string InterstitialsPlacementId = "";

    private string GameVersionId = "";
    private string ChannelId = "";

    public override Vector2Int BannerSize
    {
        get { return new Vector2Int(320,50); }
        protected set { }
    }
    public override bool IsEnableBanner
    {
        get { return true; }
        protected set { }
    }
    public override bool IsBannerLoaded { get; protected set; }
    public override bool IsBannerShow { get; protected set; }

    public override bool IsEnableInterstitial
    {
        get { return true; }
        protected set { }
    }
    public override bool IsInterstitialLoaded
    {
        get { return interstitialAd != null ? interstitialAd.IsReady() : false; }
        protected set { }
    }
    public override bool IsInterstitialShow { get; protected set; }

    public override bool IsEnableVideo
    {
        get { return true; }
        protected set { }
    }
    public override bool IsVideoLoaded
    {
        get { return rewardVideoAd.IsReady(); }
        protected set { }
    }
    public override bool IsVideoShow { get; protected set; }

    public override bool IsEnableDebugMenu
    {
        get { return true; }
        protected set { }
    }

    private YumiBannerView bannerView;
    private YumiInterstitialAd interstitialAd;
    private YumiRewardVideoAd rewardVideoAd;
    private YumiDebugCenter debugCenter;

    private bool IsSmartBanner;

    public override void Init()
    {
        GameVersionId = YumiMediationSDKSetting.GetGameVersion;
        IsSmartBanner = YumiMediationSDKSetting.GetAutomaticAdaptionBanner;
        ChannelId = YumiMediationSDKSetting.ChannelId();
        RewardedVideoPlacementId = YumiMediationSDKSetting.RewardVideoPlacementId();
        InterstitialsPlacementId = YumiMediationSDKSetting.InterstitialPlacementId();
        BannerPlacementId = YumiMediationSDKSetting.BannerPlacementId();
       if (viewLog)  Debug.Log("[YumiSDKAdapter - Init]" +
            "\nChannelId = " + ChannelId +
            "\nRewardedVideoPlacementId = " + RewardedVideoPlacementId +
            "\nInterstitialsPlacementId = " + InterstitialsPlacementId +
            "\nBannerPlacementId = " + BannerPlacementId);

        // Init Banner
        if (bannerView == null)
        {
            YumiBannerViewOptions options = new YumiBannerViewOptionsBuilder().Build();
            options.adPosition = YumiAdPosition.BOTTOM;
            bannerView = new YumiBannerView(BannerPlacementId,ChannelId,GameVersionId,options);

            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += (sender, args) =>
            {
                IsBannerLoaded = true;
                if (viewLog) Debug.Log("[YumiSDKAdapter] BannerLoaded Event");
                BannerLoaded?.Invoke();
            };

            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += (sender, args) =>
            {
                if (viewLog) Debug.Log("[YumiSDKAdapter] BannerFailedToLoad Event");
                BannerFailedToLoad?.Invoke(args.Message);
            };

            // Called when an ad is clicked.
            bannerView.OnAdClick += (sender, args) =>
            {
                if (viewLog) Debug.Log("[YumiSDKAdapter] BannerClicked Event");
                BannerClicked?.Invoke();
            };
        }

        IsBannerLoaded = IsBannerShow = false;

        // Init Interstitial
        interstitialAd?.Destroy();
        interstitialAd = new YumiInterstitialAd(InterstitialsPlacementId, ChannelId, GameVersionId);

        interstitialAd.OnAdLoaded += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] InterstitialLoaded Event");
            InterstitialLoaded?.Invoke();
        };

        interstitialAd.OnAdFailedToLoad += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] InterstitialFailedToLoad Event");
            InterstitialFailedToLoad?.Invoke(args.Message);
        };

        interstitialAd.OnAdClicked += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] InterstitialClicked Event");
            InterstitialClicked?.Invoke();
        };

        interstitialAd.OnAdClosed += (sender, args) => 
        {
            IsInterstitialShow = false;
            if (viewLog) Debug.Log("[YumiSDKAdapter] InterstitialClosed Event");
            InterstitialClosed?.Invoke();
        };

        IsInterstitialLoaded = IsInterstitialShow = false;

        // Init Video
        rewardVideoAd = YumiRewardVideoAd.Instance;

        rewardVideoAd.OnAdOpening += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] VideoShowed Event");
            VideoShowed?.Invoke();
        };

        rewardVideoAd.OnAdStartPlaying += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] VideoStartPlaying Event");
            VideoStartPlaying?.Invoke();
        };

        rewardVideoAd.OnAdRewarded += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] VideoRewarded Event");
            VideoRewarded?.Invoke();
        };

        rewardVideoAd.OnAdClosed += (sender, args) => {
            if (viewLog) Debug.Log("[YumiSDKAdapter] VideoClosed Event");
            VideoClosed?.Invoke();
        };

        rewardVideoAd.LoadAd(RewardedVideoPlacementId, ChannelId, GameVersionId);

        videoLoadCheckCoroutine = StartCoroutine(
Utilities.CoroutineUtils.LoopExecute(() => 
    {
            if (!videoLoaded)
            {
                bool isLoaded = IsVideoLoaded;
                if (isLoaded)
                {
                    Debug.Log("[YumiSDKAdapter - VideoLoadedLoop] VideoLoaded Event");
                    VideoLoaded?.Invoke();
                }
                videoLoaded = isLoaded;
            }
    }, new WaitForSeconds(deltaVideoStateUpdate)));
    }

    public override void ShowBanner()
    {
        if (bannerView == null) return;
        if (!IsBannerLoaded)
        {
            bannerView.LoadAd();
        }
        else
        {
            bannerView.Show();
            IsBannerShow = true;
            if (viewLog) Debug.Log("[YumiSDKAdapter] BannerShowed Event");
            BannerShowed?.Invoke();
        }
    }

    public override void HideBanner()
    {
        if (bannerView == null) return;
        bannerView.Hide();
        IsBannerShow = false;
        if (viewLog) Debug.Log("[YumiSDKAdapter] BannerClosed Event");
        BannerClosed?.Invoke();
    }

    public override bool ShowInterstitial()
    {
        if (interstitialAd == null || !IsInterstitialLoaded) return false;

        try
        {
            // Set before Show, since the ad may report its close before Show returns.
            IsInterstitialShow = true;
            interstitialAd.Show();
            if (viewLog) Debug.Log("[YumiSDKAdapter] InterstitialShowed Event");
            InterstitialShowed?.Invoke();
            return true;
        }
        catch
        {
            IsInterstitialShow = false;
            return false;
        }
    }
    private bool videoLoaded;
    public override bool ShowVideo()
    {
        if (rewardVideoAd == null || !IsVideoLoaded) return false;

        try
        {
            rewardVideoAd.Play();
            videoLoaded = false;
            return true;
        }
        catch
        {
            return false;
        }
    }
    private Coroutine videoLoadCheckCoroutine;
    public override void ShowDebugMenu()
    {
        if (debugCenter == null) debugCenter = new YumiDebugCenter();
        debugCenter.PresentYumiMediationDebugCenter(BannerPlacementId, InterstitialsPlacementId, RewardedVideoPlacementId, "", ChannelId, GameVersionId);
    }
}
#endif
