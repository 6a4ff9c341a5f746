/*
 * Names the sound effects and ambient loops the game can play, grouped under the UI.ListItems
 * namespace.
 */
namespace UI.ListItems
{
    /// <summary>
    /// Members take implicit values from zero in declaration order, so inserting one renumbers
    /// every later member.
    /// </summary>
    public enum SoundType
    {
        WindowButtonClick,
        EnableUpgradeClick,
        DisableUpgradeClick,
        LvlUp,
        OpenWindow,
        RainSound,
        IncomeBusterActive,
        IncomeBusterDeactive,
        BombBonus,
        CrossBonus,
        DoubleCrossBonus,
        BigBangBonus,
        CutGrassFinger,
        BirdSound,
        SpawnBonus,
        SawsCollisions,
        SawCollisionWall,
        CutGrassSaw,
        Ambient,
        GrassFallenSaw,
        GrassFallenFinger,
        GrassFallenBomb,
        CutGrassBonusBomb,
        GrowBoostWindowButtonClick,
        OptionsButtonClick,
        LvlUpActivate
    }
}
