/*
 * Fills the values and cost lists of every listed UpgradeData from two math expressions, parsed
 * with mXparser, when the inspector's Generate button is pressed. Each expression is evaluated
 * with the upgrade's index and the level index as arguments, for levelsCount levels, with optional
 * rounding of each result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using org.mariuszgromada.math.mxparser;

[CreateAssetMenu(fileName = "New Massive Upgrade Data Editor", menuName = "Grass Cut/Upgrade Edit/Massive Upgrade Data Editor")]
public class MassiveUpgradeDataEditor : ScriptableObject
{
    [SerializeField] private List<UpgradeData> upgrades;
    
    /// <summary>
    /// The number of levels generated for every upgrade; 0 or less leaves the lists empty.
    /// </summary>
    [BoxGroup("Levels Settings", showLabel:true, GroupID = "levels"), SerializeField] private int levelsCount = 1;
    
    [BoxGroup("Value Settings", showLabel:true, GroupID = "value"), SerializeField] private string valueFunction;
    [BoxGroup("Value Settings", showLabel:true, GroupID = "value"), SerializeField] private bool roundValue;
    
    [BoxGroup("Cost Settings", showLabel:true, GroupID = "cost"), SerializeField] private string costFunction;
    [BoxGroup("Cost Settings", showLabel:true, GroupID = "cost"), SerializeField] private bool roundCost;
    
    [Button("Generate")]
    private void Generate()
    {
        // Generation is refused when the upgrades list is null or empty.
        if (upgrades == null || upgrades.Count < 1)
        {
            Debug.LogError($"[MassiveUpgradeDataEditor - Generate] Upgrades list not filled.");
            return;
        }

        // Arguments are passed in order as upgrade index, then level index: with levelsCount 3,
        // upgrade 1 gets f(1,0), f(1,1) and f(1,2).
        var valueFunc = new Function(valueFunction);
        if (valueFunc == null)
        {
            Debug.LogError($"[MassiveUpgradeDataEditor - Generate] Value function not valid.");
            return;
        }

        var costFunc = new Function(costFunction);
        if (costFunc == null)
        {
            Debug.LogError($"[MassiveUpgradeDataEditor - Generate] Cost function not valid.");
            return;
        }
        
        for (int j = 0; j < upgrades.Count; j++)
        {
            var upgrade = upgrades[j];

            // Both lists are replaced, so earlier entries and any extra levels are discarded.
            upgrade.values = new List<double>();
            upgrade.cost = new List<double>();

            for (int i = 0; i < levelsCount; i++)
            {
                var value = valueFunc.calculate(new []{(double)j, (double)i});
                if (roundValue)
                    value = Math.Round(value);

                var cost = costFunc.calculate(new []{(double)j, (double)i});
                if(roundCost)
                    cost = Math.Round(cost);
                
                upgrade.values.Add(value);
                upgrade.cost.Add(cost);
            }
            
            upgrade.SetDirty();
        }
    }
    
}
