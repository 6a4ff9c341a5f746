using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One upgrade's table, a row per level: level i costs cost[i] and gives values[i], and visual[i] holds the
/// text shown for it. The last level is the maximum, so nothing is bought there.
/// </summary>
[CreateAssetMenu(fileName = "New Upgrade Data", menuName = "Grass Cut/Upgrade Data")]
public class UpgradeData : ScriptableObject
{
    [Serializable]
    public class VisualData
    {
        /// <summary>A term of the translation table, or the text itself, with {0} for the level's value.</summary>
        public string descriptionFormat;
    }

    public UpgradeType upgradeTypedData;
    public UpgradeObjectType upgradeObjectTypedData;
    /// <summary>Money takes the cost from the balance; Level means "needs this global level".</summary>
    public UpgradeCostType costType;
    public List<double> cost = new List<double>();
    public List<double> values = new List<double>();
    public List<VisualData> visual = new List<VisualData>();

    public int MaxLevel => cost.Count;
}
