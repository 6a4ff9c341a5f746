// Stand-ins for the analytics services (Facebook, GameAnalytics, Flurry, AppsFlyer): each initialises and
// prints every event it is sent, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class AnalyticsPrint
{
    public static string Of<T>(IDictionary<string, T> parameters) =>
        parameters == null || parameters.Count == 0 ? "" : " {" + string.Join(", ", parameters.Select(p => $"{p.Key}: {p.Value}")) + "}";
}

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Here IsInitialized is set and the callback runs at once. The Facebook SDK initialises
        /// asynchronously and calls back when it is done.
        /// </summary>
        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("[Facebook] initialised");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[Facebook] app activated");

        /// <summary>
        /// valueToSum is ignored here, whereas the Facebook SDK sends it with the event.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log($"[Facebook] {logEvent}{AnalyticsPrint.Of(parameters)}");
    }
}

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => Debug.Log("[GameAnalytics] initialised");
        public static void NewDesignEvent(string eventName) => Debug.Log($"[GameAnalytics] {eventName}");
        public static void NewDesignEvent(string eventName, float eventValue) => Debug.Log($"[GameAnalytics] {eventName} = {eventValue}");
    }
}

namespace KHD
{
    public static class FlurryAnalyticsAndroid
    {
        public static void Init(string apiKey, bool captureUncaughtExceptions) => Debug.Log("[Flurry] initialised");
        public static void LogEvent(string eventName, bool isTimed) => Debug.Log($"[Flurry] {eventName}");

        public static void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed) =>
            Debug.Log($"[Flurry] {eventName}{AnalyticsPrint.Of(parameters)}");
    }
}

public static class AppsFlyer
{
    /// <summary>
    /// The key and app id are dropped here, whereas the AppsFlyer plugin stores them for later
    /// tracking.
    /// </summary>
    public static void setAppsFlyerKey(string key) { }
    public static void setAppID(string appId) { }
    public static void init(string devKey, string callbackObject) => Debug.Log("[AppsFlyer] initialised");
    public static void trackEvent(string eventName, string eventValue) => Debug.Log($"[AppsFlyer] {eventName}");
    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) => Debug.Log($"[AppsFlyer] {eventName}{AnalyticsPrint.Of(eventValues)}");
}
