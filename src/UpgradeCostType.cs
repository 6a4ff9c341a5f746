/// <summary>
/// Names what an upgrade can cost: money, a level, or something else.
/// </summary>
public enum UpgradeCostType
{
    Money,
    Level,
    Other
}
