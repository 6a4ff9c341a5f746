using System;
using Game.Advertisement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A window with a plain button and a reward button. The plain one closes it and raises SimpleClicked.
/// The reward one plays a rewarded video; once the video is watched the window that asked for it closes and
/// raises RewardClicked with the video's id.
/// </summary>
public class SimpleAndRewardWindow : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI descriptionText;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI simpleButtonText;
    [SerializeField] private TextMeshProUGUI rewardButtonText;
    [SerializeField] private Button simpleButton;
    [SerializeField] private Button rewardButton;

    /// <summary>
    /// The window whose rewarded video plays; the others let its result pass.
    /// </summary>
    private static SimpleAndRewardWindow videoAsker;

    public event Action SimpleClicked;
    public event Action<float> RewardClicked;

    public bool IsShow => gameObject.activeSelf;

    private void Awake()
    {
        simpleButton.onClick.AddListener(OnSimpleButton);
        rewardButton.onClick.AddListener(OnRewardButton);
        Ad.RewardedClosed += OnRewardedClosed;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// An empty string keeps the window's own text.
    /// </summary>
    public void Show(string description, string title, string simpleText, string rewardText)
    {
        SetText(descriptionText, description);
        SetText(titleText, title);
        SetText(simpleButtonText, simpleText);
        SetText(rewardButtonText, rewardText);
        Show();
    }

    private static void SetText(TextMeshProUGUI label, string text)
    {
        if (label != null && !string.IsNullOrEmpty(text))
        {
            label.text = text;
        }
    }

    private void OnSimpleButton()
    {
        gameObject.SetActive(false);
        SimpleClicked?.Invoke();
    }

    private void OnRewardButton()
    {
        if (!Ad.IsRewardedLoaded)
        {
            return;
        }

        videoAsker = this;
        Ad.ShowRewardedVideo();
    }

    private void OnRewardedClosed(bool watched, float id)
    {
        if (videoAsker != this)
        {
            return;
        }

        videoAsker = null;
        if (watched)
        {
            gameObject.SetActive(false);
            RewardClicked?.Invoke(id);
        }
    }
}
