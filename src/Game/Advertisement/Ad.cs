/*
 * Puts static calls in front of a scene-held ad adapter that decide when interstitial and rewarded
 * ads may show, pause the game while an ad is up, and resume it afterwards. Initialize must run
 * once the singleton exists; it wires the adapter's callbacks into this class's public events and
 * shared timing fields. StopGame stamps a random timeStopID and a wall-clock start time, and the
 * next PlayGame reports the paused span with that ID through GameTimeChanged, then sets the ID to
 * -1. nextInterstitialTime spaces interstitials and is pushed forward when ads show or close.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Utilities;
using Utilities.Patterns;

using UnityEngine;

namespace Game.Advertisement
{
    public class Ad : MonoSingleton<Ad>
    {
        [SerializeField, Required] private AdAdapter adapter;
        /// <summary>
        /// Yields null when no singleton instance exists, so static callers can null-check one
        /// value instead of Instance first.
        /// </summary>
        private static AdAdapter Adapter => Instance == null ? null : Instance.adapter;

        private static readonly float interstitialDelay = 60f;
        private static readonly float interstitialFirstDelay = 30f;
        private static readonly float minInterstitialDelayBeforeVideo = 10f;

        /// <summary>
        /// Random tag of the current pause, sent with RewardedClosed and GameTimeChanged so
        /// listeners can match events from the same pause; -1 once a resume has reported it.
        /// </summary>
        private static float timeStopID;
        private static DateTime startTimeZero;

        /// <summary>
        /// Compared against Time.time, which does not advance while timeScale is 0.
        /// </summary>
        private static float nextInterstitialTime;
        private static bool isRewardedLoaded = false;

        private static bool wasRewardedLoaded;

        private static bool wasSoundEnabled;

        private static Coroutine delayedRewardedCloseCallback;

        public static event Action<bool> BannerStateChanged;
        public static event Action<bool, float> RewardedClosed;
        public static event Action RewardedLoaded;
        public static event Action<TimeSpan, float> GameTimeChanged;

        public static bool IsFirstOpen
        {
            get
            {
                return !PlayerPrefs.HasKey("IsFirstOpen") || PlayerPrefs.GetInt("IsFirstOpen", 0) == 0;
            }
            // The assigned value is ignored; each set moves one step: key missing to 0 (still
            // first open), then 0 to 1, so two sets are needed before the getter returns false.
            set
            {
                if (!PlayerPrefs.HasKey("IsFirstOpen"))
                    PlayerPrefs.SetInt("IsFirstOpen", 0);
                else if (PlayerPrefs.GetInt("IsFirstOpen", 0) == 0)
                    PlayerPrefs.SetInt("IsFirstOpen", 1);
            }
        }

        public static Vector2Int BannerSize => Adapter != null ? Adapter.BannerSize : new Vector2Int(320, 50);

        private static bool IsIOS => Application.platform == RuntimePlatform.IPhonePlayer;

        /// <summary>
        /// Ads stay off after a no-ads purchase, and before that until the review window was shown
        /// or the first open has passed.
        /// </summary>
        public static bool IsAdEnabled =>
            !ShopManager.IsNoAdsPurchased &&
            (ReviewController.IsReviewGameWindowShowed || !IsFirstOpen);
        public static bool IsRewardedLoaded => isRewardedLoaded && Application.internetReachability != NetworkReachability.NotReachable;
        private static bool IsInterstitialLoaded => !Application.isEditor && Adapter != null && Adapter.IsInterstitialLoaded;

        /// <summary>
        /// Restoring sets volume to 1 if any sound was on, so a prior volume of 0.5 comes back as
        /// 1.
        /// </summary>
        private static void ChangeIOSSound(bool disable)
        {
            if (disable)
            {
                wasSoundEnabled = AudioListener.volume > 0;
                AudioListener.volume = 0;
            }
            else AudioListener.volume = wasSoundEnabled ? 1 : 0;
        }

        public static void Initialize()
        {
            if (Instance == null)
            {
                Debug.LogError("[Ad - Initialize] Ad MonoBeh not find.");
                return;
            }

            if (Adapter == null)
            {
                Debug.LogError("[Ad - Initialize] Not set adapter.");
                return;
            }

            // No adapter setup in the editor; the looping RewardedLoaded lets UI behave as if a
            // video were ready, and ShowRewardedVideo simulates playback.
            if (Application.isEditor)
            {
                Instance?.StartCoroutine(CoroutineUtils.LoopExecute(() => { RewardedLoaded?.Invoke(); }));
                Debug.Log("[Ad - Initialize] Ad not init in Editor.");
                return;
            }
            
            
            // The first interstitial may show no sooner than 30 seconds after init.
            nextInterstitialTime = Time.time + interstitialFirstDelay;

            ShopManager.NoAdsPurchased += OnNoAdsPurchased;

            Adapter?.Init();
            // Invoking BannerShowed also runs the handler added below, so listeners receive true
            // twice per banner load.
            AdAdapter.BannerLoaded += () =>
            {
                AdAdapter.BannerShowed.Invoke();
                BannerStateChanged?.Invoke(true);
            };
            AdAdapter.BannerShowed += () => { BannerStateChanged?.Invoke(true); };
            AdAdapter.BannerClosed += () => { BannerStateChanged?.Invoke(false); };

            AdAdapter.InterstitialShowed += () =>
            {
                AnalyticsController.LogEvent("InterstitialShowed", new List<AnalyticsController.AnalyticType>{
                AnalyticsController.AnalyticType.Flurry,
                AnalyticsController.AnalyticType.FB,
                AnalyticsController.AnalyticType.GA,
                AnalyticsController.AnalyticType.AppsFlyer});
                // Later interstitials are spaced 60 seconds from the previous one showing.
                nextInterstitialTime = Time.time + interstitialDelay;
            };
            AdAdapter.InterstitialClicked += () => { AnalyticsController.LogEvent("Interstitial Clicked"); };
            AdAdapter.InterstitialClosed += () => { Instance?.StartCoroutine(CoroutineUtils.ExecuteAfter(PlayGame)); };

            AdAdapter.VideoLoaded += () =>
            {
                // Re-asks the adapter rather than trusting the callback, since the video may
                // already be gone.
                isRewardedLoaded = Application.isEditor || (Adapter != null && Adapter.IsVideoLoaded); 
                RewardedLoaded?.Invoke();
            };
            AdAdapter.VideoShowed += () =>
            {
                isRewardedLoaded = false;
                AnalyticsController.LogEvent("Rewarded Showed");
            };
            // A finished video raises RewardedClosed with true here, and the close handler raises
            // it again with false, so listeners may see both for one video.
            AdAdapter.VideoRewarded += () =>
            {
                RewardedClosed?.Invoke(true, timeStopID);
                    AnalyticsController.LogEvent("Rewarded Watched");
                AnalyticsController.LogEventWithParameters("Rewarded Showed", new Dictionary<string, string> { { "complete", "true" } });
            };
            AdAdapter.VideoClosed += () =>
            {
                // If the next interstitial is due in 4 seconds when a video closes, it moves to 10
                // seconds from now; if due in 25 seconds, it stays.
                if (nextInterstitialTime - Time.time < minInterstitialDelayBeforeVideo)
                    nextInterstitialTime = Time.time + minInterstitialDelayBeforeVideo;
                Instance?.StartCoroutine(CoroutineUtils.ExecuteAfter(PlayGame));

                RewardedClosed?.Invoke(false, timeStopID);
            };
        }

        public static void ShowBanner() { Adapter?.ShowBanner(); }
        private static void RemoveBanner() { Adapter?.HideBanner(); }


        public static void ShowInterstitial()
        {
            // Only pauses when the adapter reports the interstitial actually started.
            if (IsInterstitialLoaded && IsAdEnabled && Time.time >= nextInterstitialTime)
                if (Adapter.ShowInterstitial())
                    StopGame();
        }

        public static void ShowRewardedVideo()
        {
            // Pauses, then after 5 real seconds resumes and reports a reward; realtime waiting is
            // needed because timeScale is 0.
            if (Application.isEditor)
            {
                Instance?.StartCoroutine(CoroutineUtils.ExecuteAfter(StopGame));
                CoroutineUtils.StartCoroutine(CoroutineUtils
                    .ExecuteAfter(() =>
                    {
                        Instance?.StartCoroutine(CoroutineUtils.ExecuteAfter(PlayGame));
                        RewardedClosed?.Invoke(true, timeStopID);
                    }, new WaitForSecondsRealtime(5f)));
                return;
            }

            if (IsRewardedLoaded)
            {
                StopGame();
                // A failed show resumes at once so the game is not left frozen.
                if (!Adapter.ShowVideo()) 
                    PlayGame();
            }
        }

        private static void StopGame()
        {
            Debug.Log("[Ad] Game try stop.");

            Time.timeScale = 0;
            // Wall-clock time, since game time stops while timeScale is 0.
            startTimeZero = DateTime.Now;
            timeStopID = UnityEngine.Random.value;
            if (IsIOS)
                ChangeIOSSound(true);
        }

        private static void PlayGame()
        {
            Debug.Log("[Ad] Game try run.");

            Time.timeScale = 1;
            // Reports the pause duration only once per pause; further calls just restore
            // timeScale.
            if (timeStopID != -1)
            {
                Debug.Log(DateTime.Now - startTimeZero);
                GameTimeChanged?.Invoke(DateTime.Now - startTimeZero, timeStopID);
                timeStopID = -1;
            }

            if (IsIOS)
                ChangeIOSSound(false);
        }

        // Events
        private static void OnNoAdsPurchased()
        {
            // Interstitials are already blocked by IsAdEnabled, so only the visible banner needs
            // removing.
            RemoveBanner();
            AnalyticsController.LogEvent("noAndsPurchaseComplete");
        }

        // Debug menu
        public static void CallDebugMode() { Adapter.ShowDebugMenu(); }
    }
}
