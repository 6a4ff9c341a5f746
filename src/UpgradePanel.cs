using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's upgrade buttons: hands each its upgrade table and level, keeps them on or off for the
/// player's money and level, and reports a buy request through OnUpdateClick.
/// </summary>
public class UpgradePanel : MonoBehaviour
{
    public List<UpgradeButton> buttons = new List<UpgradeButton>();

    public event Action<UpgradeType> OnUpdateClick;

    private double gold;
    private int level;

    public void Init(List<UpgradeData> datas, int stage)
    {
        buttons.ForEach(button =>
        {
            button.Clicked += type => OnUpdateClick?.Invoke(type);
            var data = datas.Find(x => x.upgradeTypedData == button.type);
            if (data != null)
            {
                button.InitData(data);
            }
        });

        LinkViews(stage);
    }

    public void SetCurrentLevel(UpgradeType type, int upgradeLevel)
    {
        buttons.FindAll(x => x.type == type).ForEach(button =>
        {
            button.CurrentLevel = upgradeLevel;
            button.UpdateView(gold, level);
        });
    }

    public void UpdateGold(double gold)
    {
        this.gold = gold;
        buttons.ForEach(x => x.UpdateView(gold, level));
    }

    public void UpdateLevel(int level)
    {
        this.level = level;
        buttons.ForEach(x => x.UpdateView(gold, level));
    }

    /// <summary>
    /// Every stage shows the same tables, so linking the views for a stage redraws each button.
    /// </summary>
    public void LinkViews(int stage)
    {
        buttons.ForEach(x => x.UpdateView(gold, level));
    }
}
