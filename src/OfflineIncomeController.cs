/*
 * Works out an income for the time since the last session and offers it in a window, as a simple
 * collect or a rewarded, multiplied collect. CalculateOfflineIncome must run before ShowWindow,
 * because the window only opens once a positive amount is stored. Either choice raises
 * OfflineIncomeAccrued with the paid amount and clears the stored result.
 */
using System;
using I2.Loc;
using Sirenix.OdinInspector;
using UnityEngine;
using Utilities;
using Utilities.Patterns;

public class OfflineIncomeController : MonoBehaviour
{
    [SerializeField, Required, SceneObjectsOnly]
    private SimpleAndRewardWindow offlineWindow;

    [SerializeField] private float rewardedOfflineIncomeMultiplier = 2f;

    [SerializeField] private float minTimeForOfflineIncome;
    [SerializeField] private float maxTimeForOfflineIncome;

    [SerializeField] private string collectFormat = "collect";
    [SerializeField] private string simpleButtonFormat = "{term} {0}";
    [SerializeField] private string rewardButtonFormat = "{term} x{1:0} {0}";

    private double currentOfflineIncome;
    private bool isOfflineIncomeCalculated;

    public event Action<double> OfflineIncomeAccrued;
    
    private void Awake()
    {
        offlineWindow.SimpleClicked += OnSimpleClicked;
        offlineWindow.RewardClicked += OnRewardClicked;
    }

    public void CalculateOfflineIncome(double defaultIncome, double incomePercent, DateTime lastSession)
    {
        // Elapsed wall-clock seconds since the last session.
        var time = (float) (DateTime.Now - lastSession).TotalSeconds;

        // Too short an absence adds nothing and leaves any earlier result as it was.
        if (time < minTimeForOfflineIncome)
        {
            return;
        }

        time = Mathf.Min(time, maxTimeForOfflineIncome);

        // 3600 seconds at percent 0.1 and a default income of 5 gives 3600 × 0.1 × 5 = 1800, with
        // time first capped at maxTimeForOfflineIncome.
        currentOfflineIncome = (time * incomePercent) * defaultIncome;
        isOfflineIncomeCalculated = true;
    }
    
    public void CalculateOfflineIncome(double defaultIncome, DateTime lastSession)
    {
        // A percent of 1 pays the default income for every second away.
        CalculateOfflineIncome(defaultIncome,1, lastSession);
    }

    public void ShowWindow()
    {
        if (isOfflineIncomeCalculated && currentOfflineIncome > 0)
        {
            if (!LocalizationManager.TryGetTranslation(collectFormat, out var translation))
            {
                translation = collectFormat;
            }
            // In the reward format, {0} takes the multiplied amount and {1:0} prints the
            // multiplier with no decimals, so 2 shows as x2.
            offlineWindow.Show("","",
                simpleButtonFormat.Replace("{term}", translation).FormatWith(AbbrevationUtility.AbbreviateNumber(currentOfflineIncome)),
                rewardButtonFormat.Replace("{term}", translation).FormatWith(AbbrevationUtility.AbbreviateNumber(currentOfflineIncome * rewardedOfflineIncomeMultiplier), rewardedOfflineIncomeMultiplier));
        }
    }

    public void OnSimpleClicked()
    {
        OfflineIncomeAccrued.Invoke(currentOfflineIncome);
        
        // Cleared after paying, so ShowWindow stays shut until a new calculation.
        isOfflineIncomeCalculated = false;
    }

    public void OnRewardClicked(float videoId)
    {
        OfflineIncomeAccrued.Invoke(currentOfflineIncome * rewardedOfflineIncomeMultiplier);

        isOfflineIncomeCalculated = false;
    }
}
