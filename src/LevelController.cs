/*
 * Tracks a global level whose progress bar fills as AddValue feeds it, up to the current level's
 * cost. When the curved fill reaches 1, the level-up button turns on and LevelCompleted fires.
 * Clicking the button opens a window whose simple or rewarded choice advances the level and raises
 * LevelUp with that level's value. The value is multiplied for the rewarded choice. Init must run
 * first with a field index, because every level lookup goes through LevelData. The level is kept
 * in PlayerPrefs under "GlobalLevel", and the partial progress under "GlobalLevelValue" on pause
 * or quit.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.Patterns;
using TMPro;
using UI.ListItems;
using Debug = UnityEngine.Debug;

public class LevelController : MonoBehaviour
{
    /// <summary>
    /// One entry per field; for each level, cost gives the progress needed and values gives what
    /// the level-up pays.
    /// </summary>
    [SerializeField, Required] private List<UpgradeData> settingsData = new List<UpgradeData>();
    [SerializeField, Required] private TextMeshProUGUI label;
    [SerializeField, TermsPopup("")] private string levelLocTerm;
    /// <summary>
    /// The {term} placeholder is swapped for the translated term first, then {0} is filled with the
    /// one-based level, so level index 4 shows as 5.
    /// </summary>
    [SerializeField] private string labelFormat = "{term} {0}";
    [SerializeField, TermsPopup("")] private string maxLevelLocTerm;
    [SerializeField] private string maxLevelText = "Max Level";
    [SerializeField] private bool useMaskFilled;
    [SerializeField, Required] private RectTransform progressBar;
    [SerializeField, Required] private Image mask;
    [SerializeField, Required] private Button levelUpButton;
    [SerializeField, Required] private TextMeshProUGUI levelButtonText;
    [SerializeField, Required] private Animator levelUpButtonAnimator;
    [SerializeField, Required] private SimpleAndRewardWindow window;
    [SerializeField] private float rewardedMultiplier = 1f;
    [SerializeField] private bool showProgressText;
    [SerializeField, Required] private TextMeshProUGUI progressText;
    [SerializeField] private bool showProgressTextInPercent;
    [SerializeField, TermsPopup("")] private string collectLocTerm;
    [SerializeField] private string simpleTextButtonFormat;
    [SerializeField] private string rewardetButtonTextFormat;
    [SerializeField] private Color activeColorTextButton;
    [SerializeField] private Color inactiveColorTextButton;
    /// <summary>
    /// Maps the raw progress ratio to the shown fill. Completion is tested on the curve's output,
    /// so the curve must reach exactly 1 at the end for the button to turn on.
    /// </summary>
    [SerializeField, Required] private AnimationCurve levelProgresCurve;
    [SerializeField] private float deltaField = 2f;

    [Header("Test Effects")] 
    [SerializeField] private bool InstantLevelUp;  

    /// <summary>
    /// -1 means the level has not yet been read from PlayerPrefs; the CurrentLevel getter loads it
    /// on first use.
    /// </summary>
    private int currentLevel = -1;
    private double currentValue;
    private double currentMaxValue;
    private bool maxLevel;

    public event Action<double> LevelUp;
    public event Action<LevelController> LevelCompleted;

    /// <summary>
    /// The field index is clamped to the last entry: with 3 entries and field 5, index 2 is used.
    /// </summary>
    public UpgradeData LevelData => settingsData[Mathf.Min(currentField, settingsData.Count - 1)];
    public int CurrentLevel
    {
        get
        {
            if (currentLevel == -1)
            {
                if (PlayerPrefs.HasKey("GlobalLevel"))
                {
                    currentLevel = PlayerPrefs.GetInt("GlobalLevel", 0);
                }
                else
                {
                    // Goes through the setter, so a first run stores 0 and sets up the bar and
                    // label, not just the field.
                    CurrentLevel = 0;
                }
            }

            return currentLevel;
        }
        private set
        {
            currentLevel = value;
            PlayerPrefs.SetInt("GlobalLevel", currentLevel);
            
            // The number of cost entries is the number of levels: with 10 costs, levels 0 to 9 are
            // played and level 10 switches to the max-level label.
            if (currentLevel < LevelData.cost.Count)
            {
                // A new field restarts the levels, so the max level of the last one no longer holds.
                maxLevel = false;
                CurrentValue = 0;
                // Assigned after the value reset; the zero fill drawn above is the same whatever
                // the old maximum was.
                currentMaxValue = LevelData.cost[currentLevel];
                label.text = labelFormat.Replace("{term}",
                    LocalizationManager.GetTranslation(levelLocTerm)).FormatWith(currentLevel + 1);
            }
            else
            {
                // At max level the fill is forced to 1, and AddValue stops accepting progress.
                maxLevel = true;
                if (!LocalizationManager.TryGetTranslation(maxLevelLocTerm, out var translation))
                {
                    translation = maxLevelText;
                }

                label.text = translation;
            }
        }
    }

    private double CurrentValue
    {
        get => currentValue;
        set
        {
            // While the level-up window is open, every write is dropped, so no progress is added
            // during the choice.
            if(window.IsShow)
                return;
            
            currentValue = value;
            // Progress never passes the level's cost: with a max of 100, adding up to 130 stores
            // 100.
            currentValue = Math.Min(currentValue, currentMaxValue);

            if (InstantLevelUp)
            {
                currentValue = currentMaxValue;
            }
            
            // 25 of 100 gives 0.25 before the curve. A zero cost gives 0, and max level gives 1.
            var fillAmount = maxLevel ? 1 : ((currentMaxValue > 0) ? ((float) (currentValue / currentMaxValue)) : 0);
            fillAmount = levelProgresCurve.Evaluate(fillAmount);
            if (useMaskFilled)
            {
                mask.fillAmount = fillAmount;
            }
            else
            {
                progressBar.localScale = new Vector3(fillAmount, progressBar.localScale.y, progressBar.localScale.z);
            }
            
            if (showProgressText  && progressText != null)
            {
                // The percent form truncates, so a fill of 0.999 shows 99/100.
                progressText.text = showProgressTextInPercent
                    ? $"{(int)(fillAmount * 100)}/100"
                    : $"{AbbrevationUtility.AbbreviateNumber(currentValue)}/{AbbrevationUtility.AbbreviateNumber(currentMaxValue)}";
            }

            // Because the button is then interactable, this block and LevelCompleted run once per
            // level; AddValue also stops feeding the bar until the level is taken.
            if (fillAmount == 1 && !maxLevel && !levelUpButton.interactable)
            {
                SetLevelUpButtonState(true);
                MonoSingleton<SoundsController>.Instance.Play(SoundType.LvlUpActivate);
                    
                LevelCompleted?.Invoke(this);
            }
        }
    }

    private void Awake()
    {
        // The button starts off; only a full bar turns it on.
        SetLevelUpButtonState(false);
        levelUpButton.onClick.AddListener(OnLevelUpButtonClick);
        window.SimpleClicked += OnSimpleButton;
        window.RewardClicked += OnRewardButton;

        if (!showProgressText && progressText != null)
        {
            progressText.gameObject.SetActive(false);
        }
    }

    public void AddValue(double value)
    {
        // Progress is ignored while the button waits to be clicked or after the last level.
        if (levelUpButton.interactable || maxLevel)
            return;
            
        CurrentValue += value;
    }
    
    /// <summary>
    /// The field is set first, because the CurrentLevel setter reads LevelData. Assigning
    /// CurrentLevel to itself reruns the setter to load the cost and label. The saved value is
    /// restored last, since the setter zeroes it.
    /// </summary>
    public void Init(int currentField)
    {
        this.currentField = currentField;
        
        CurrentLevel = CurrentLevel;
        CurrentValue = PlayerPrefsUtils.GetDouble("GlobalLevelValue");
    }


    private int currentField = 0;
    
    private void OnLevelUpButtonClick()
    {
        // Read now only to print the amounts on the window's buttons; the payout is read again
        // when a choice is made.
        var value = LevelData.values[currentLevel];
        
        MonoSingleton<SoundsController>.Instance.Play(SoundType.LvlUp);
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
        window.Show("", "",
            simpleTextButtonFormat.Replace("{term}", LocalizationManager.GetTranslation(collectLocTerm))
                .FormatWith(AbbrevationUtility.AbbreviateNumber(value)),
            rewardetButtonTextFormat.Replace("{term}", LocalizationManager.GetTranslation(collectLocTerm))
                .FormatWith(AbbrevationUtility.AbbreviateNumber(value * rewardedMultiplier)));
      
        
        // Turned off so the button cannot reopen the window; new progress is still blocked because
        // the setter ignores writes while the window is shown.
        SetLevelUpButtonState(false);
    }
    

    /// <summary>
    /// Takes the simple outcome directly, with no window and no button left on.
    /// </summary>
    public void QuietActivateNormal()
    {
        SetLevelUpButtonState(false);

        OnSimpleButton();
    }

    private void OnSimpleButton()
    {
        // The value is read before the increment; afterwards currentLevel points at the next
        // level.
        var value = LevelData.values[currentLevel];
        CurrentLevel++;
        LevelUp?.Invoke(value);
        
        Debug.Log($"OnSimpleButton level controller");
        MonoSingleton<SoundsController>.Instance.Play(SoundType.WindowButtonClick);
    }
    
    private void OnRewardButton(float id)
    {
        // The rewarded choice pays the level's value times rewardedMultiplier, so 50 with a
        // multiplier of 2 pays 100.
        var value = LevelData.values[currentLevel] * rewardedMultiplier;
        CurrentLevel++;
        LevelUp?.Invoke(value);
        
        Debug.Log($"OnRewardButton level controller");
        MonoSingleton<SoundsController>.Instance.Play(SoundType.WindowButtonClick);
    }

    /// <summary>
    /// Moves to another field and starts again from level 0 of that field's data.
    /// </summary>
    public void RestartLevel(int currentField)
    {
        this.currentField = currentField;
        // A bar that was full on the old field leaves its button on; the new level starts empty.
        SetLevelUpButtonState(false);
        CurrentLevel = 0;
    }

    /// <summary>
    /// Keeps the button's clickability, text color and the animator's "Active" flag in step.
    /// </summary>
    private void SetLevelUpButtonState(bool active)
    {
        levelUpButton.interactable = active;
        levelButtonText.color = active ? activeColorTextButton : inactiveColorTextButton;
        levelUpButtonAnimator.SetBool("Active", active);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Saved only when the app goes to the background; resuming writes nothing.
        if (pauseStatus)
            PlayerPrefsUtils.SetDouble("GlobalLevelValue", CurrentValue);
    }

    private void OnApplicationQuit()
    {
        // Also saved on quit, since a quit does not always come after a pause.
        PlayerPrefsUtils.SetDouble("GlobalLevelValue", CurrentValue);
    }
}
