/*
 * A UI booster button offers a timed boost at random intervals and runs it once the player
 * accepts. While hidden, it waits a random delay between minDelay and maxDelay. It then slides in
 * and fills a progress mask over showTime. A tap opens a window whose simple or reward button sets
 * startTime, sends a multiplier through busterChanged and switches to Active. Active saves
 * startTime in PlayerPrefs so Start can resume the boost after a relaunch. Update counts down each
 * frame, and when time runs out, Deactive clears the save, sends defaultMultiplier and drops back
 * to Hide.
 */
using System;
using System.Linq;
using UI.ListItems;
using Game.Advertisement;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.Patterns;

public class GrowBuster : MonoBehaviour
{
    public enum StateType
    {
        Hide,
        Show,
        Active,
        Deactive,
    }

    [SerializeField] private float minDelay = 120f;
    [SerializeField] private float maxDelay = 240f;
    [SerializeField, Required] private RectTransform rect;
    [SerializeField, Required] private Button button;
    [SerializeField] private Image viewProgressMask;
    [SerializeField] private float showTime;

    [SerializeField] private bool useMultiplier;
    [SerializeField] private float normalMultiplier;
    [SerializeField] private float rewardMultiplier;

    [SerializeField] private float normalTimeAction;
    [SerializeField] private float rewardTimeAction;

    [SerializeField, Required] private TextMeshProUGUI text;
    [SerializeField, Required] private GameObject icon;
    [SerializeField, Required] private GameObject timer;

    [SerializeField] private float defaultMultiplier = 1f;

    [SerializeField] private float xHide;
    [SerializeField] private float xShow;

    [SerializeField, Required] private ParticleSystem rain;
    [SerializeField] private string saveKey = "GrowBuster";

    [SerializeField, Required] private SimpleAndRewardWindow window;
    private bool isCurrentlyShowingWindow;

    /// <summary>
    /// True while a boost runs in memory or a saved start exists, so the button refuses new
    /// activations in either case.
    /// </summary>
    private bool IsActive => startTime != default || PlayerPrefs.HasKey(saveKey);

    private DateTime startTime;
    private float lastShowTime, startShowTime, nextShowDelay;
    private float currentTimeAction;
    /// <summary>
    /// Id passed by the reward button; OnGameTimeChanged ignores game-time events carrying this
    /// same id.
    /// </summary>
    private float activateID;

    private StateType state;
    public event Action<float> busterChanged;
    public event Action<GrowBuster, StateType> stateChanged;

    /// <summary>
    /// Every assignment notifies listeners first and then runs the side effects for the new state,
    /// even when the value is unchanged.
    /// </summary>
    private StateType State
    {
        get => state;
        set
        {
            state = value;
            stateChanged?.Invoke(this, value);

            switch (state)
            {
                case StateType.Hide:
                    lastShowTime = Time.time;
                    // Each return to Hide rerolls the wait, for example a value between 120 and
                    // 240 seconds with the default fields.
                    nextShowDelay = UnityEngine.Random.Range(minDelay, maxDelay);
                    rect.anchoredPosition = rect.anchoredPosition.SetX(xHide);
                    timer.SetActive(false);
                    icon.SetActive(true);
                    break;
                case StateType.Active:
                    rect.anchoredPosition = rect.anchoredPosition.SetX(xShow);
                    if (useMultiplier)
                        currentTimeAction = normalTimeAction;

                    // startTime is stored as its default string form, and Start reads it back with
                    // DateTime.TryParse.
                    PlayerPrefs.SetString(saveKey, startTime.ToString());
                    PlayerPrefs.Save();
                    timer.SetActive(true);
                    icon.SetActive(false);
                    rain.Emit(1);
                    rain.Play();
                    MonoSingleton<SoundsController>.Instance.PlayLoop(SoundType.RainSound);
                    break;
                case StateType.Deactive:
                    startTime = default;
                    PlayerPrefs.DeleteKey(saveKey);
                    busterChanged?.Invoke(defaultMultiplier);
                    rain.Stop();
                    MonoSingleton<SoundsController>.Instance.StopPlay(SoundType.RainSound);
                    // Deactive is only passed through, so stateChanged fires twice: first with
                    // Deactive, then with Hide.
                    State = StateType.Hide;
                    break;
                case StateType.Show:
                    startShowTime = Time.time;
                    rect.anchoredPosition = rect.anchoredPosition.SetX(xShow);
                    break;
            }
        }
    }

    void Start()
    {
        Ad.GameTimeChanged += OnGameTimeChanged;
        button.onClick.AddListener(OnButtonClick);
        window.SimpleClicked += OnWindowSimpleButton;
        window.RewardClicked += OnWindowRewardButton;
        State = StateType.Hide;

        // If parsing fails, TryParse leaves startTime at default, and the button stays hidden.
        if (IsActive && DateTime.TryParse(PlayerPrefs.GetString(saveKey), out startTime))
        {
            // Only the start is saved, so the boost resumes as a normal one. Listeners subscribe in
            // their own Start, so the multiplier goes out a frame later, if the boost still runs.
            if (!useMultiplier)
                currentTimeAction = normalTimeAction;
            State = StateType.Active;
            StartCoroutine(CoroutineUtils.ExecuteAfter(() =>
            {
                if (State == StateType.Active)
                    busterChanged?.Invoke(normalMultiplier);
            }));
        }
    }

    private void OnDestroy()
    {
        Ad.GameTimeChanged -= OnGameTimeChanged;
    }

    void Update()
    {
        switch (State)
        {
            case StateType.Hide:
                if (Time.time - lastShowTime >= nextShowDelay)
                    State = StateType.Show;
                break;
            case StateType.Show:
                // For example, with showTime 10 and 4 seconds since showing, the mask fill is 0.4.
                // At full fill, the button stays visible until the window closes.
                float fill = (Time.time - startShowTime) / showTime;
                fill = Mathf.Min(fill, 1);
                viewProgressMask.fillAmount = fill;
                if (fill >= 1f && !window.IsShow)
                    State = StateType.Hide;
                break;
            case StateType.Active:
                // The fraction of the duration used is real elapsed seconds times the current
                // timeScale. For example, a duration of 60 with 30 seconds elapsed at timeScale 1
                // gives 0.5, and the text shows 00:30.
                float percent = (float)((DateTime.Now - startTime).TotalSeconds * Time.timeScale / currentTimeAction);
                percent = Mathf.Min(percent, 1);
                if (percent < 1)
                    text.text = TimeSpan.FromSeconds(currentTimeAction * (1 - percent)).ToString("mm\\:ss");
                else
                    State = StateType.Deactive;
                break;
        }
    }

    private void OnButtonClick()
    {
        // Blocks a second activation while a boost runs or while the window is already open.
        if (!IsActive && !window.IsShow)
        {
            iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
            // The window handlers act only when this flag is set, so window clicks are ignored
            // unless this button opened the window.
            isCurrentlyShowingWindow = true;
            AnalyticsController.LogEvent("GrowBoosterClick");
            window.Show();
        }
    }

    void OnWindowSimpleButton()
    {
        if (!isCurrentlyShowingWindow)
        {
            return;
        }

        isCurrentlyShowingWindow = false;
        // startTime must be set before State becomes Active, because the Active setter saves it.
        startTime = DateTime.Now;
        Debug.Log("GROW OnWindowSimpleButton");

        // With useMultiplier, the Active setter sets the duration to normalTimeAction, so the two
        // buttons differ only in multiplier. Without it, each button sets its own duration and
        // both send normalMultiplier.
        if (!useMultiplier)
            currentTimeAction = normalTimeAction;

        busterChanged?.Invoke(normalMultiplier);
        State = StateType.Active;
        MonoSingleton<SoundsController>.Instance.Play(SoundType.GrowBoostWindowButtonClick);
    }

    void OnWindowRewardButton(float activateID)
    {
        if (!isCurrentlyShowingWindow)
        {
            return;
        }

        isCurrentlyShowingWindow = false;

        Debug.Log("GROW OnWindowRewardButton");
        startTime = DateTime.Now;

        // Without useMultiplier, the reward choice buys the longer or shorter rewardTimeAction
        // duration instead of a bigger multiplier.
        if (!useMultiplier)
            currentTimeAction = rewardTimeAction;

        this.activateID = activateID;

        busterChanged?.Invoke(useMultiplier ? rewardMultiplier : normalMultiplier);
        State = StateType.Active;
        MonoSingleton<SoundsController>.Instance.Play(SoundType.GrowBoostWindowButtonClick);
    }

    void OnGameTimeChanged(TimeSpan time, float id)
    {
        // Acts only while a boost runs. Moving startTime later adds that span to the remaining
        // time: for example, 30 seconds left plus a 10-second span gives 40. The new start is
        // saved again.
        if (startTime != default && id != activateID)
        {
            startTime += time;
            PlayerPrefs.SetString(saveKey, startTime.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Starts a normal boost with no window, flag check, sound or IsActive check, so calling it
    /// during a boost restarts the countdown.
    /// </summary>
    public void QuietActivateNormal()
    {
        startTime = DateTime.Now;
        if (!useMultiplier)
            currentTimeAction = normalTimeAction;
        busterChanged?.Invoke(normalMultiplier);
        State = StateType.Active;
    }
}
