using System;
using System.Collections.Generic;
using System.Linq;
using KHD;
using Sirenix.OdinInspector;
using UnityEngine;
using Utilities.Patterns;


/// <summary>
/// Контроллер аналитики.
/// Содержит в себе методы инициализации и логирования событий,
/// и конфиги каждой из аналитик - ключи для разных платформ/стора/поля для заполнения.
/// 
/// </summary>
public class AnalyticsController : MonoSingleton<AnalyticsController> {
	/// <summary>
	/// Identifies a sender in the lists passed to LogEvent. Each sender is skipped unless its own
	/// init succeeded; FB checks the SDK's IsInitialized instead of a local flag.
	/// </summary>
	public enum AnalyticType {
		Flurry,
		AppsFlyer,
		FB,
		GA,
	}

	[SerializeField]
	[ToggleGroup("useAppsFlyer", "AppsFlyer", CollapseOthersOnExpand = true)]
	private bool useAppsFlyer;

	[SerializeField]
	[ToggleGroup("useAppsFlyer")]
	private string appsFlyerKey = "";
	[SerializeField]
	[ToggleGroup("useAppsFlyer")]
	[TabGroup("useAppsFlyer/Keys", "IOs Keys", false, 0)]
	private string appsFlyerIosAppID = "";
	[SerializeField]
	[ToggleGroup("useAppsFlyer")]
	[TabGroup("useAppsFlyer/Keys", "Android Keys", false, 0)]
	private string appsFlyerAndroidAppID = "";

	[SerializeField]
	[ToggleGroup("useFlurryAnalytics", "FlurryAnalytics", CollapseOthersOnExpand = true)]
	private bool useFlurryAnalytics;

	[SerializeField]
	[ToggleGroup("useFlurryAnalytics")]
	[TabGroup("useFlurryAnalytics/Keys", "IOs Keys", false, 0)]
	private string flurryAnalyticsIosKey = "";
	[SerializeField]
	[ToggleGroup("useFlurryAnalytics")]
	[TabGroup("useFlurryAnalytics/Keys", "Android Keys", false, 0)]
	private string flurryAnalyticsAndroidKey = "";

	[SerializeField]
	[ToggleGroup("useGA", "GA", CollapseOthersOnExpand = true)]
	private bool useGA;

	[SerializeField]
	[ToggleGroup("useFB", "Facebook", CollapseOthersOnExpand = true)]
	private bool useFB;

	/// <summary>
	/// Senders used by the overloads that take no explicit list. An empty list means those calls
	/// send nothing.
	/// </summary>
	[SerializeField]
	private List<AnalyticType> defaultAnalyticsSenders = new List<AnalyticType>();

	/// <summary>
	/// Set only after the matching Init method gets through all of its checks. While false, events
	/// for that sender are silently dropped.
	/// </summary>
	private bool appsFlyerInited;
	private bool flurryAnalyticsInited;
	private bool GAInited;
	private bool FBInited;

	/// <summary>
	/// Запуск необходимых к использованию аналитик.
	/// </summary>
	public static void InitAnalytics() {
		// Calling before the singleton exists logs an error and initializes nothing.
		if (Instance == null) {
			Debug.LogError("[AnalyticsController - InitAnalytics] AnalyticsController singleton not exist.");
			return;
		}
		Instance.InitAnalyticsBack();
	}
	private void InitAnalyticsBack() {
		if (useAppsFlyer) {
			InitAppsFlyer();
		}
		if (useFlurryAnalytics) {
			InitFlurryAnalytics();
		}
		if (useGA) {
			InitGA();
		}
		if (useFB) {
			InitFB();
		}
	}


	/// <summary>
	/// Логирование события без параметров.
	/// </summary>
	/// <param name="key">Ключ события, с которым оно будет отправлено в контроллер аналитики.</param>
	public static void LogEvent(string key) {
		// With no instance the list is null, so the overload below returns without sending.
		LogEvent(key, Instance != null ? Instance.defaultAnalyticsSenders : null);
	}
	/// <summary>
	/// Логирование события без параметров.
	/// </summary>
	/// <param name="key">Ключ события, с которым оно будет отправлено в контроллер аналитики.</param>
	/// <param name="analyticsUse"> Список аналитик, в которые необходимо отправить событие</param>
	public static void LogEvent(string key, List<AnalyticType> analyticsUse) {
		if (Instance == null || analyticsUse == null) {
			return;
		}

		//GA
		if (analyticsUse.Contains(AnalyticType.GA) && Instance.GAInited) {
			// GameAnalytics design events use colons as hierarchy separators, so "level_start" is
			// sent as "level:start".
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key.Replace("_", ":"));
		}

		//Flurry
		if (analyticsUse.Contains(AnalyticType.Flurry) && Instance.flurryAnalyticsInited) {
			FlurryAnalyticsAndroid.LogEvent(key, false);
		}

		//FB
		if (analyticsUse.Contains(AnalyticType.FB) && Facebook.Unity.FB.IsInitialized) {
			Facebook.Unity.FB.LogAppEvent(key, 0f, null);
		}

		//AppsFlyer
		if (analyticsUse.Contains(AnalyticType.AppsFlyer) && Instance.appsFlyerInited) {
			AppsFlyer.trackEvent(key, "");
		}
	}

	/// <summary>
	/// Логирование события с параметрами.
	/// </summary>
	/// <param name="key">Ключ события, с которым оно будет отправлено в контроллер аналитики.</param>
	/// <param name="parameters">Список параметров события.</param>
	public static void LogEventWithParameters(string key, Dictionary<string, string> parameters) {
		LogEventWithParameters(key, parameters, Instance != null ? Instance.defaultAnalyticsSenders : null);
	}
	/// <summary>
	/// Логирование события с параметрами.
	/// </summary>
	/// <param name="key">Ключ события, с которым оно будет отправлено в контроллер аналитики.</param>
	/// <param name="parameters">Список параметров события.</param>
	/// <param name="analyticsUse"> Список аналитик, в которые необходимо отправить событие</param>
	public static void LogEventWithParameters(string key, Dictionary<string, string> parameters, List<AnalyticType> analyticsUse) {
		if (Instance == null || analyticsUse == null) {
			return;
		}

		//GA 
		if (analyticsUse.Contains(AnalyticType.GA) && Instance.GAInited) {
			// Sends one design event per parameter, with the id built from the key plus the
			// parameter name. Values that are not numeric are sent as 0; for example,
			// {"score":"12"} on "level_end" gives "level:end:score" with value 12.
			parameters.Keys.ToList().ForEach(x => {
				GameAnalyticsSDK.GameAnalytics.NewDesignEvent(key.Replace("_", ":") + ":" + x, float.TryParse(parameters[x], out var value) ? value : 0);
			});
		}

		//Flurry 
		if (analyticsUse.Contains(AnalyticType.Flurry) && Instance.flurryAnalyticsInited) {
			FlurryAnalyticsAndroid.LogEventWithParameters(key, parameters, false);
		}

		//FB 
		if (analyticsUse.Contains(AnalyticType.FB) && Facebook.Unity.FB.IsInitialized) {
			// The FB call takes object values, so the string map is copied into a new dictionary.
			var parametersForFB = new Dictionary<string, object>();
			parameters.Keys.ToList().ForEach(x => {
				parametersForFB.Add(x, parameters[x]);
			});

			Facebook.Unity.FB.LogAppEvent(key, 0f, parametersForFB);
		}

		//AppsFlyer 
		if (analyticsUse.Contains(AnalyticType.AppsFlyer) && Instance.appsFlyerInited) {
			AppsFlyer.trackRichEvent(key, parameters);
		}
	}

	/// <summary>
	/// Инициализация AppsFlyer с заданными ключами.
	/// </summary>
	private void InitAppsFlyer() {
		// IsNullOrWhiteSpace already covers the empty case. A blank key skips all AppsFlyer setup.
		if (string.IsNullOrEmpty(appsFlyerKey) || string.IsNullOrWhiteSpace(appsFlyerKey)) {
			Debug.Log("[AnalyticsController - InitAppsFlyer] AppsFlyerKey not set.");
			return;
		}
		AppsFlyer.setAppsFlyerKey(appsFlyerKey);
		Debug.Log("[AnalyticsController - InitAppsFlyer] AppsFlyerKey init.");

		// The key has already been set at this point. Without an app ID, init is never called and
		// the flag stays false.
		if (string.IsNullOrEmpty(appsFlyerAndroidAppID) || string.IsNullOrWhiteSpace(appsFlyerAndroidAppID)) {
			Debug.Log("[AnalyticsController - InitAppsFlyer] AppsFlyerAndroidAppID not set.");
			return;
		}
		AppsFlyer.setAppID(appsFlyerAndroidAppID);
		AppsFlyer.init(appsFlyerKey, "AppsFlyerTrackerCallbacks");
		Debug.Log("[AnalyticsController - InitAppsFlyer] Android AppsFlyer init.");

		appsFlyerInited = true;
	}
	/// <summary>
	/// Инициализация FlurryAnalytics с заданными ключами.
	/// </summary>
	private void InitFlurryAnalytics() {
		// Only the Android key is read here. If it is blank, Flurry stays disabled.
		if (string.IsNullOrEmpty(flurryAnalyticsAndroidKey) || string.IsNullOrWhiteSpace(flurryAnalyticsAndroidKey)) {
			Debug.Log("[AnalyticsController - InitFlurryAnalytics] Android FlurryAnalytics key not set.");
			return;
		}
		FlurryAnalyticsAndroid.Init(flurryAnalyticsAndroidKey, true);
		Debug.Log("[AnalyticsController - InitFlurryAnalytics] Android FlurryAnalytics init.");

		flurryAnalyticsInited = true;
	}

	/// <summary>
	/// Инициализация GameAnalytics.
	/// </summary>
	private void InitGA() {
		GameAnalyticsSDK.GameAnalytics.Initialize();

		// Marked ready right after the call, without checking any result from Initialize.
		GAInited = true;
	}

	/// <summary>
	/// Инициализация FB.
	/// </summary>
	private void InitFB() {
		// FB.Init completes asynchronously, so ActivateApp runs in its callback. Whether events
		// can be logged is decided by FB.IsInitialized, not by a flag here.
		if (Facebook.Unity.FB.IsInitialized)
			Facebook.Unity.FB.ActivateApp();
		else
			Facebook.Unity.FB.Init(delegate () {
				Facebook.Unity.FB.ActivateApp();
			});
	}
}
