/// <summary>
/// Lists the kinds of money movement: one expense and several income sources.
/// </summary>
public enum MoneyTransactionType
{
    UpgradeExpense,
    LevelIncome,
    FingerIncome,
    BombIncome,
    DroneIncome,
    FlyingBusterIncome,
    MoneyCheat,
    OfflineIncome
}
