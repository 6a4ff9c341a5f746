/// <summary>
/// Names the kinds of object an upgrade applies to: grass, drone or shop.
/// </summary>
public enum UpgradeObjectType
{
    Grass,
    Drone,
    Shop
}
