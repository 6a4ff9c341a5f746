/*
 * Runs a timed money pickup as a three-state loop: hidden for a random delay, then shown through
 * the animator for showTime, then hidden again unless clicked. A click opens a two-button window
 * offering the reward or a multiplied reward, and either button pays through the game controller
 * and restarts the hidden wait. The State setter carries all side effects, so every assignment,
 * even of the current value, re-runs them.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using I2.Loc;
using Utilities;

public class FlyingMoney : MonoBehaviour
{
    [SerializeField, Required] private Animator animator;
    [SerializeField] private float defaultMoney;
    [SerializeField] private float minTimeDelay;
    [SerializeField] private float maxTimeDelay;
    [SerializeField] private float calculateSeconds = 30f;
    [SerializeField] private float showTime;
    [SerializeField] private float rewardedMultiplier = 2;

    [SerializeField, Required] private SimpleAndRewardWindow window;
    [SerializeField, Required] private GameController gameController;
    [SerializeField, TermsPopup] private string collectLocTerm;
    [SerializeField] private string simpleButtonTextFormat;
    [SerializeField] private string rewardButtonTextFormat;


    private enum StateType
    {
        Hide,
        Show,
        ViewWindow
    }

    private float nextDelay = -1;
    private StateType state;
    private float startTime;
    private double currentMoney;

    private StateType State
    {
        set
        {
            state = value;
            switch (state)
            {
                case StateType.Hide:
                    CalculateNextShow();
                    break;
                case StateType.Show:
                    animator.SetTrigger("Show");
                    startTime = Time.time;
                    break;
                case StateType.ViewWindow:
                    animator.SetTrigger("Hide");
                    // Reward is drone income over calculateSeconds, floored at defaultMoney, e.g.
                    // 5 per second × 30 = 150, raised to 200 if defaultMoney is 200.
                    currentMoney = gameController.MoneyPerSecondDrone * calculateSeconds;
                    currentMoney = Math.Max(defaultMoney, currentMoney);
                    // Each button text swaps {term} for the translated collect term, then
                    // FormatWith receives the abbreviated amount; the reward button shows the
                    // amount × rewardedMultiplier.
                    window.Show("", "", simpleButtonTextFormat.Replace("{term}", LocalizationManager.GetTranslation(collectLocTerm)).FormatWith(AbbrevationUtility.AbbreviateNumber(currentMoney)), rewardButtonTextFormat.Replace("{term}", LocalizationManager.GetTranslation(collectLocTerm)).FormatWith(AbbrevationUtility.AbbreviateNumber(currentMoney * rewardedMultiplier)));
                    break;
            }
        }
        get
        {
            return state;
        }
    }

    private void Awake()
    {
        window.SimpleClicked += OnSimpleWindowButton;
        window.RewardClicked += OnRewardWindowButton;

        State = StateType.Hide;
    }

    private void Update()
    {
        switch (State)
        {
            case StateType.Hide:
                // CalculateNextShow resets startTime, so this measures time since hiding; if Show
                // finds no money it leaves state and timer untouched and the check repeats next
                // frame.
                if(Time.time - startTime >= nextDelay)
                {
                    Show();
                }
                break;
            case StateType.Show:
                if(Time.time - startTime >= showTime)
                {
                    State = StateType.Hide;
                }
                break;
            case StateType.ViewWindow:

                break;
        }
    }
    private void CalculateNextShow()
    {
        // The float overload of Random.Range picks any delay between the two bounds, both
        // included.
        nextDelay = UnityEngine.Random.Range(minTimeDelay, maxTimeDelay);
        startTime = Time.time;
    }
    private void Show()
    {
        currentMoney = gameController.MoneyPerSecondDrone * calculateSeconds;
        currentMoney = Math.Max(defaultMoney, currentMoney);
        if (currentMoney > 0)
        {
            State = StateType.Show;
        }
    }
    /// <summary>
    /// Unity calls this when the pointer presses this object's collider.
    /// </summary>
    private void OnMouseDown()
    {
        iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium);
        AnalyticsController.LogEvent("FlyingMoneyBoosterClick");
        State = StateType.ViewWindow;
    }

    private void OnSimpleWindowButton()
    {
        gameController.MoneyTransaction(MoneyTransactionType.FlyingBusterIncome, currentMoney);
        State = StateType.Hide;
    }
    private void OnRewardWindowButton(float id)
    {
        gameController.MoneyTransaction(MoneyTransactionType.FlyingBusterIncome, currentMoney * rewardedMultiplier);
        State = StateType.Hide;
    }
}
