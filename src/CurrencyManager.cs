/*
 * Keeps a double balance, stored with PlayerPrefsUtils under saveKey, that loads on Start or on
 * its first read. Transaction checks CanTransaction, then writes through the private setter. The
 * setter clamps the value, raises CurrencyChanged with the difference, and picks a save mode from
 * the sign of that difference. A Delay save only sets a flag, and the callback started in Awake
 * writes it out, paced by WaitForSeconds(saveDelay).
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{
    public event Action<double> CurrencyInitialized;
    public event Action<double, double> CurrencyChanged; // first - current balance, second - diff
    public event Action<double> CurrencySaved;

    [SerializeField] private bool canBeNegative = false;
    [SerializeField] private string saveKey;
    [SerializeField] private bool initOnStart = true;

    [SerializeField] private float saveDelay = 0.5f;

    [FoldoutGroup("saveSettings", GroupName = "Save Changes Settings"), LabelText("On Negative Delta"), SerializeField] private SaveType saveTypeOnNegativeDelta;
    [FoldoutGroup("saveSettings", GroupName = "Save Changes Settings"), LabelText("On Equals Zero Delta"), SerializeField] private SaveType saveTypeOnEqualsZeroDelta;
    [FoldoutGroup("saveSettings", GroupName = "Save Changes Settings"), LabelText("On Positive Delta"), SerializeField] private SaveType saveTypeOnPositiveDelta;

    [ShowInInspector, LabelText("Value: "), DisplayAsString(false)] 
    private string CurrentValueLabel => 
        (canBeNegative == false) ? (AbbrevationUtility.AbbreviateNumber(Math.Max(currentValue, 0), true)) 
        : (AbbrevationUtility.AbbreviateNumber(currentValue, true));

    /// <summary>
    /// NegativeInfinity marks a value not yet loaded; the getter loads it first, so callers never
    /// read this placeholder.
    /// </summary>
    private double currentValue = double.NegativeInfinity;
    public double CurrentValue
    {
        get
        {
            if (isCurrencyInitialized == false) { InitCurrency(); }
            return currentValue;
        }
        private set
        {
            // Check negative currency
            double newValue = (canBeNegative == false) ? Math.Max(0, value) : value;
            // The difference is taken after clamping, e.g. with canBeNegative off, a balance of 5
            // and a value of -3 give 0 and a difference of -5.
            double difference = newValue - currentValue;
            currentValue = newValue;
            CurrencyChanged?.Invoke(currentValue, difference);
            if (difference < 0) { SaveCurrency(saveTypeOnNegativeDelta); }
            else if (difference == 0) { SaveCurrency(saveTypeOnEqualsZeroDelta); }
            else if (difference > 0) { SaveCurrency(saveTypeOnPositiveDelta); }
        }
    }

    private bool isCurrencyChanged = false;
    private bool isCurrencyInitialized = false;

    private void SaveCurrency(SaveType saveType)
    {
        // NotSave matches no case, so nothing is written and the pending flag stays as it was.
        switch (saveType)
        {
            case SaveType.Immediately:
                PlayerPrefsUtils.SetDouble(saveKey, currentValue);
                CurrencySaved?.Invoke(currentValue);
                // Clearing the flag keeps the Awake callback from writing the same value again.
                isCurrencyChanged = false;
                break;
            case SaveType.Delay:
                isCurrencyChanged = true;
                break;
        }
    }

    public void InitCurrency()
    {
        if (isCurrencyInitialized == true)
            return;

        // 0 is passed as the fallback for the stored value.
        currentValue = PlayerPrefsUtils.GetDouble(saveKey, 0);
        currentValue = (canBeNegative == true) ? (currentValue) : (Math.Max(currentValue, 0));
        isCurrencyInitialized = true;
        CurrencyInitialized?.Invoke(currentValue);
    }

    private void Awake()
    {
        // Saving waits for initialization so the placeholder value never overwrites the stored
        // balance.
        StartCoroutine(Utilities.CoroutineUtils.LoopExecute(() => { if (isCurrencyInitialized == true && isCurrencyChanged == true) { SaveCurrency(SaveType.Immediately); } }, new WaitForSeconds(saveDelay)));
    }

    private void Start()
    {
        if (initOnStart == true) { InitCurrency(); }
    }

    /// <summary>
    /// Reading CurrentValue loads the balance if needed; e.g. a balance of 10 with delta -15 gives
    /// 10 &gt;= 15, so false.
    /// </summary>
    public bool CanTransaction(double delta) { return canBeNegative || (CurrentValue >= -delta); }
    /// <summary>
    /// The += reads through the getter, then assigns through the setter, which raises the events
    /// and saves.
    /// </summary>
    public bool Transaction(double delta) { if (CanTransaction(delta) == false) { return false; } CurrentValue += delta; return true; }

    private enum SaveType
    {
        Immediately = 0,
        Delay = 1,
        NotSave = 2,
    }
}
