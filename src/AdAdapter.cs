/*
 * Declares what an ad network adapter must provide: state flags for banner, interstitial and
 * rewarded video, the calls that show or hide them, and static actions that carry results back.
 * The actions are static, so they belong to the type rather than to one adapter: whichever adapter
 * raises one reaches every subscriber, and subscribers need no reference to the adapter object.
 */
using System;
using UnityEngine;

/// <summary>
/// An ad network behind the Ad class. The network's callbacks come back through the static actions, which
/// Ad subscribes to and the adapter raises.
/// </summary>
public abstract class AdAdapter : MonoBehaviour
{
    /// <summary>
    /// Banner and interstitial failures pass a string. The video group has no failure action, and
    /// VideoRewarded is separate from VideoClosed, so subscribers can tell a reward apart from a
    /// plain close.
    /// </summary>
    public static Action BannerLoaded;
    public static Action BannerShowed;
    public static Action BannerClosed;
    public static Action BannerClicked;
    public static Action<string> BannerFailedToLoad;

    public static Action InterstitialLoaded;
    public static Action<string> InterstitialFailedToLoad;
    public static Action InterstitialShowed;
    public static Action InterstitialClicked;
    public static Action InterstitialClosed;

    public static Action VideoLoaded;
    public static Action VideoShowed;
    public static Action VideoStartPlaying;
    public static Action VideoRewarded;
    public static Action VideoClosed;

    /// <summary>
    /// Each state property is abstract with a protected setter, so every subclass must supply both
    /// accessors, and only subclass code can change the value.
    /// </summary>
    public abstract Vector2Int BannerSize { get; protected set; }
    public abstract bool IsEnableBanner { get; protected set; }
    public abstract bool IsBannerLoaded { get; protected set; }
    public abstract bool IsBannerShow { get; protected set; }
    public abstract bool IsEnableInterstitial { get; protected set; }
    public abstract bool IsInterstitialLoaded { get; protected set; }
    public abstract bool IsInterstitialShow { get; protected set; }
    public abstract bool IsEnableVideo { get; protected set; }
    public abstract bool IsVideoLoaded { get; protected set; }
    public abstract bool IsVideoShow { get; protected set; }
    public abstract bool IsEnableDebugMenu { get; protected set; }

    public abstract void Init();
    public abstract void ShowBanner();
    public abstract void HideBanner();
    public abstract bool ShowInterstitial();
    public abstract bool ShowVideo();
    public abstract void ShowDebugMenu();
}
