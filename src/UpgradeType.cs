/// <summary>
/// Lists upgrade kinds with implicit values in declaration order, so Restart, NoAds and
/// OfflineIncome sit among drone entries, and only appending new members keeps the existing
/// numbers.
/// </summary>
public enum UpgradeType
{
    SpeedGrow,
    GrassCost,
    Drone1,
    Drone2,
    Drone3,
    Drone4,
    Drone5,
    Drone6,
    Drone7,
    Drone8,
    Drone9,
    OfflineIncome,
    Restart,
    Drone10,
    NoAds,
    Drone11,
    Drone12,
    Drone13,
    Drone14,
    Drone15,
    Drone16,
    Drone17,
    Drone18,
    Drone19,
    Drone20,
    Drone21,
    Drone22,
    SpeedGrow2,
    SpeedGrow3,
    SpeedGrow4
}
