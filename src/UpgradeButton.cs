using System;
using I2.Loc;
using TMPro;
using UI.ListItems;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.Patterns;

/// <summary>
/// One upgrade of the panel: shows the price of its current level (MAX at the last one) and the level's
/// description. A click on a button that is on buys it through the panel; on one that is off it only plays
/// the disabled click. Off shows as the inactive price colour, so the button still takes the click.
/// </summary>
[RequireComponent(typeof(Button))]
public class UpgradeButton : MonoBehaviour
{
    public UpgradeType type;

    [SerializeField] protected TextMeshProUGUI costText;
    [SerializeField] protected TextMeshProUGUI description;
    [SerializeField] protected bool canBeMax = true;
    [SerializeField] protected bool notUpgradeButton;
    [SerializeField] private Color activeColor = Color.white;
    [SerializeField] private Color inactiveColor = Color.gray;

    protected UpgradeData data;
    private bool interactable;

    /// <summary>
    /// Raised with the button's type when a click on it asks to buy.
    /// </summary>
    public event Action<UpgradeType> Clicked;

    public int CurrentLevel { get; set; }
    public UpgradeData UpgradeData => data;

    public bool Interactable
    {
        get => interactable;
        set
        {
            interactable = value;
            if (costText != null)
            {
                costText.color = value ? activeColor : inactiveColor;
            }
        }
    }

    protected virtual void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public virtual void InitData(UpgradeData data)
    {
        this.data = data;
    }

    public virtual void OnClick()
    {
        if (Interactable)
        {
            MonoSingleton<SoundsController>.Instance.Play(SoundType.EnableUpgradeClick);
            Clicked?.Invoke(type);
        }
        else
        {
            MonoSingleton<SoundsController>.Instance.Play(SoundType.DisableUpgradeClick);
        }
    }

    /// <summary>
    /// Redraws the button for the player's money and global level, and turns it on or off: a money cost
    /// needs that much money, a level cost needs that level; at the maximum it is off.
    /// </summary>
    public void UpdateView(double gold, int level)
    {
        if (notUpgradeButton || data == null)
        {
            return;
        }

        var isMax = canBeMax && CurrentLevel >= data.MaxLevel - 1;
        var cost = data.cost[CurrentLevel];
        costText.text = isMax ? "MAX"
            : data.costType == UpgradeCostType.Level ? $"LVL {cost}"
            : AbbrevationUtility.AbbreviateNumber(cost);

        if (data.costType != UpgradeCostType.Other)
        {
            // The shown level is one more than the stored one.
            Interactable = !isMax && (data.costType == UpgradeCostType.Level ? level + 1 >= cost : gold >= cost);
        }

        SetCurrentLevelSprite();
    }

    protected virtual void SetCurrentLevelSprite()
    {
        if (description == null || data.visual.Count == 0)
        {
            return;
        }

        var format = data.visual[Mathf.Min(CurrentLevel, data.visual.Count - 1)].descriptionFormat;
        if (!LocalizationManager.TryGetTranslation(format, out var translation))
        {
            translation = format;
        }

        description.text = translation.Replace("{nl}", Environment.NewLine)
            .FormatWith(AbbrevationUtility.AbbreviateNumber(data.values[CurrentLevel]));
    }
}
