// Starting, cutting, the tutorial, upgrades, drones, levels, new fields, grass colours, the money display and the
// spinning decoration, run in the player's scene, and the rules they rest on.
using System.Linq;
using UI.ListItems;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts a fresh Session, which clears the saved preferences unless keepPrefs is set and
/// runs 0.1 s of simulated time. So the figures below count from an empty save with zero money,
/// unless a setup lambda seeds one.
/// </summary>
public class CoreGameTests
{
    [Fact]
    public void StartShowsTheFieldLabelsCostsAndAmbientSoundFramedOnScreen()
    {
        var game = new Session();

        var screen = game.Screen();
        // A new field holds 80 blades, and the colour test further down indexes all 80 by
        // position.
        Assert.Equal(80, Session.Blades.Count);
        Assert.Contains("text Money: 0", screen);
        Assert.Contains("text LevelLabel: Level 1", screen);
        // The grey suffix marks a cost the player cannot pay: at zero money, the 10 for the first
        // GrassCost level is out of reach.
        Assert.Contains("text GrassCostCost: 10 (#808080)", screen);
        Assert.Contains(screen, l => l.StartsWith("sounds: Ambient"));
        Assert.True(Session.Find<SoundSettings>().GetAudioSource(SoundType.Ambient).loop);
        Assert.Equal(0, Session.Find<CanvasScaler>().matchWidthOrHeight);
        // The main camera projects the field's world corners at x ±4 and z ±5. Both must land
        // inside the FieldArea rectangle, with one pixel of slack on each side for rounding.
        var area = (RectTransform)GameObjectNamed("FieldArea").transform;
        foreach (var corner in new[] { new Vector3(-4, 0, -5), new Vector3(4, 0, 5) })
        {
            var point = Camera.main.WorldToScreenPoint(corner);
            Assert.InRange(point.x, area.position.x - area.rect.width / 2 - 1, area.position.x + area.rect.width / 2 + 1);
            Assert.InRange(point.y, area.position.y - area.rect.height / 2 - 1, area.position.y + area.rect.height / 2 + 1);
        }
    }

    [Fact]
    public void ASecondStartResumesMoneyUpgradeLevelsProgressAndField()
    {
        // The seeded 400 only matters until the confirmed restart, which resets money to zero on
        // the next field.
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 400));
        game.Run("click Restart", "click ConfirmOk");
        game.Swipe(-4, 0, 4, 0);
        // On the second field the swipe earns 16, and paying 10 for GrassCost leaves the 6 checked
        // after the restart.
        game.Run("click GrassCost", "quit");

        // keepPrefs loads what quit saved instead of clearing it, so stage, money, upgrade level
        // and level progress must all come back.
        game = new Session(keepPrefs: true);

        Assert.Equal(1, GameController.CurrentStage);
        Assert.Equal(6, Session.Money, 3);
        Assert.True(game.Shows("text GrassCostInfo: Blade price 2"));
        Assert.True(game.Shows("text LevelProgress: 16/100"));
    }

    [Fact]
    public void ASwipeCutsTheBladesItCrossesPaysForThemAndTheyRegrow()
    {
        var game = new Session();

        // Session.Swipe converts the world line at z = 0, from x = -4 to 4, to screen points.
        game.Swipe(-4, 0, 4, 0);

        var cut = Session.Blades.Where(b => !b.CanCut).ToList();
        // Cut blades drop below y = -0.5 and stop being cuttable; 16 of them lie on the swipe
        // line.
        Assert.Equal(16, cut.Count);
        Assert.All(cut, b => Assert.True(b.transform.position.y < -0.5f));
        Assert.Contains(game.Screen(), l => l.StartsWith("sounds:") && l.Contains("CutGrassFinger") && l.Contains("GrassFallenFinger"));
        // At the starting blade price each blade pays 0.1, so 16 × 0.1 = 1.6. The same amount
        // feeds level progress against the first level's cost of 10.
        Assert.Equal(1.6, Session.Money, 3);
        Assert.True(game.Shows("text LevelProgress: 1.6/10"));
        // With no SpeedGrow upgrade a blade regrows in 10 s. After that every blade is cuttable
        // again and back at y = 0.
        game.Run("wait 10");
        Assert.All(Session.Blades, b => Assert.True(b.CanCut && b.transform.position.y == 0));
    }

    [Fact]
    public void TheTutorialShowsOnAFirstStartPassesAfterTwoTapsAndNeverShowsAgain()
    {
        var game = new Session();
        Assert.True(game.Shows("text TutorialText: Swipe over the grass to cut it"));

        // The tap at screen point (360, 150) is the first of two, and the text stays until the
        // second.
        game.Run("tap 360 150");
        Assert.True(game.Shows("text TutorialText: Swipe over the grass to cut it"));
        game.Run("tap 360 150");
        Assert.DoesNotContain(game.Screen(), l => l.StartsWith("text TutorialText"));
        // Passing the tutorial is saved, so the keepPrefs restart below must not show it again.
        Assert.True(Session.Printed("[AppsFlyer] PassedTutorial"));

        game = new Session(keepPrefs: true);
        Assert.DoesNotContain(game.Screen(), l => l.StartsWith("text TutorialText"));
    }

    [Fact]
    public void TheTutorialPassesAfterAOneSecondHold()
    {
        var game = new Session();
        // Host.Touch starts a held touch without releasing it. The tutorial passes once the hold
        // reaches one second: not at 0.9 s, but by 1.1 s.
        Host.Touch(new Vector2(360, 150));
        game.Run("wait 0.9");
        Assert.False(TutorialController.PlayerPassedTutorial);
        game.Run("wait 0.2");
        Assert.True(TutorialController.PlayerPassedTutorial);
    }

    [Fact]
    public void BuyingGrassCostTakesItsCostSavesTheLevelAndRaisesTheBladePrice()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 100));
        Assert.True(game.Shows("text GrassCostCost: 10"));

        // 100 minus the first level's cost of 10 leaves 90. The level is saved at once, and the
        // blade price goes from 1 to 2.
        game.Run("click GrassCost");

        Assert.Equal(90, Session.Money);
        Assert.Equal(1, PlayerPrefs.GetInt("GrassCostLevel"));
        Assert.Equal(2, Session.Find<GameController>().CostPerGrass);
        Assert.Contains("text GrassCostInfo: Blade price 2", game.Screen());
        // The upgrade event carries the stage index as a prefix and the new level number as a
        // parameter.
        Assert.True(Session.Printed("[Flurry] Stage0_GrassCostUpgrade {levelNumber: 1}"));
    }

    [Fact]
    public void AnUnaffordableUpgradeIsOffAndItsClickOnlyPlaysTheDisabledSound()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 5));
        Assert.True(game.Shows("text GrassCostCost: 10 (#808080)"));
        game.Screen();

        // With 5 against a cost of 10, the click changes neither money nor the saved level; it
        // only plays the disabled-upgrade sound.
        game.Run("click GrassCost");

        Assert.Equal(5, Session.Money);
        Assert.Equal(0, PlayerPrefs.GetInt("GrassCostLevel"));
        Assert.Contains("sounds: DisableUpgradeClick", game.Screen());
    }

    [Fact]
    public void SpeedGrowShortensTheRegrowthOfTheField()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 100));
        game.Run("click SpeedGrow");
        game.Swipe(-4, 0, 4, 0);

        // SpeedGrow level 1 sets regrowth to 8 s. A cut blade turns cuttable again past half of
        // that, so 4.2 s after the swipe is beyond 4 s and every blade can be cut.
        game.Run("wait 4.2");

        Assert.All(Session.Blades, b => Assert.Equal(8, Session.Field<double>(b, "timeForGrow")));
        Assert.All(Session.Blades, b => Assert.True(b.CanCut));
    }

    [Fact]
    public void SpeedGrow2RegrowsTheFieldWithTheNextPlantAtTenTimesThePrice()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 1000));

        // SpeedGrow2 swaps every blade for the next plant, Clover here. That multiplies the blade
        // price by 10 (from 1 to 10) and sets regrowth to 6 s.
        game.Run("click SpeedGrow2");

        Assert.All(Session.Blades, b => Assert.Equal("Clover(Clone)", b.name));
        Assert.Equal(10, Session.Find<GameController>().CostPerGrass);
        Assert.Equal(6, Session.Field<double>(Session.Blades[0], "timeForGrow"));
    }

    [Fact]
    public void TheLastLevelOfAnUpgradeShowsMaxAndStaysOff()
    {
        var game = new Session(setup: () =>
        {
            // Level 5 is the last in the GrassCost table, so the cost reads MAX in grey and even a
            // million cannot buy it.
            PlayerPrefs.SetInt("GrassCostLevel", 5);
            PlayerPrefsUtils.SetDouble("Money", 1e6);
        });

        Assert.True(game.Shows("text GrassCostCost: MAX (#808080)"));
        game.Run("click GrassCost");
        Assert.Equal(1e6, Session.Money);
    }

    [Fact]
    public void ABoughtDroneFliesBouncesCutsGrassAndComesBackOnTheNextStart()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 100));
        // The drone is bought out of 100. Within 12 s it must have moved, hit a wall and cut
        // grass.
        game.Run("click Drone1");
        var drone = Session.Find<Saw>();
        var start = drone.transform.position;
        game.Screen();

        game.Run("wait 12");

        Assert.NotEqual(start, drone.transform.position);
        Assert.Contains(game.Screen(), l => l.StartsWith("sounds:") && l.Contains("SawCollisionWall") && l.Contains("CutGrassSaw"));
        // Money above 81 after the purchase is taken as evidence that the drone's cuts paid into
        // the balance.
        Assert.True(Session.Money > 81);
        // A second click raises Drone1 to level 2. Its speed of 2.6 matches the saved level 2 read
        // from the old key in the clamping test.
        game.Run("click Drone1", "quit");
        Assert.Equal(2.6f, Session.Field<float>(drone, "speed"), 3);

        // The restart on the kept save rebuilds the bought drone with its type.
        new Session(keepPrefs: true);
        Assert.Equal(UpgradeType.Drone1, Session.Find<Saw>().type);
    }

    [Fact]
    public void AFullLevelBarTurnsOnLevelUpWhoseWindowPaysTheRewardAndStartsTheNextLevel()
    {
        // Level progress of 10 equals the first level's cost, so the level-up button starts on.
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("GlobalLevelValue", 10));
        Assert.True(game.Shows("button LevelUpButton [on]"));

        game.Run("click LevelUpButton");
        // Collect pays the level's reward of 5, and the video choice pays twice that.
        Assert.True(game.Shows("text LevelWindowCollectText: collect 5"));
        Assert.True(game.Shows("text LevelWindowVideoText: collect 10 with video"));
        // Collecting raises the label to Level 2 and empties the bar, which turns the button off
        // again.
        game.Run("click LevelWindowCollect");

        Assert.Equal(5, Session.Money);
        Assert.True(game.Shows("text LevelLabel: Level 2"));
        Assert.True(game.Shows("button LevelUpButton [off]"));
    }

    [Fact]
    public void TheLevelRewardAfterAVideoIsDoubledAndTheLastLevelShowsTheMaxText()
    {
        // cheats adds the cheat buttons; the 1 s wait runs before the level-up and video clicks.
        var game = new Session(cheats: true, setup: () => PlayerPrefsUtils.SetDouble("GlobalLevelValue", 10));
        game.Run("wait 1", "click LevelUpButton", "click LevelWindowVideo");
        Assert.Equal(10, Session.Money);

        // Five more completed levels from Level 2 run past the end of the level table, where the
        // label switches to Max level.
        game.Run(Enumerable.Repeat("click CheatLevel", 5).ToArray());
        Assert.True(game.Shows("text LevelLabel: Max level"));
    }

    [Fact]
    public void ANewFieldAfterTheConfirmWindowResetsMoneyUpgradesDronesAndLevel()
    {
        var game = new Session(setup: () =>
        {
            PlayerPrefsUtils.SetDouble("Money", 400);
            PlayerPrefsUtils.SetDouble("GlobalLevelValue", 10);
        });
        // Drone1 and GrassCost are bought before the restart so the test can check that both are
        // reset.
        game.Run("click Drone1", "click GrassCost", "click Restart");
        Assert.True(game.Shows("text ConfirmTitle: A new field!"));

        // Confirming moves to stage 1: money goes to zero, the drone is removed, Orchard replaces
        // Meadow, the blade price returns to 1 and the level bar restarts.
        game.Run("click ConfirmOk");

        Assert.Equal(1, GameController.CurrentStage);
        Assert.Equal(0, Session.Money);
        Assert.Null(Session.Find<Saw>());
        Assert.True(GameObjectNamed("Orchard").activeSelf);
        Assert.False(GameObjectNamed("Meadow").activeSelf);
        Assert.True(game.Shows("text GrassCostInfo: Blade price 1"));
        Assert.True(game.Shows("button LevelUpButton [off]"));
        game.Swipe(-4, 0, 4, 0);
        // The first level on stage 1 costs 100, so the 16 earned by one swipe show as 16/100.
        Assert.True(game.Shows("text LevelProgress: 16/100"));
    }

    [Fact]
    public void ANewFieldAfterTheMaxLevelStartsItsLevelsAgain()
    {
        var game = new Session(cheats: true);
        // Six cheat levels from Level 1 reach Max level on stage 0.
        game.Run(Enumerable.Repeat("click CheatLevel", 6).ToArray());
        Assert.True(game.Shows("text LevelLabel: Max level"));

        // Moving up a field resets the level counter. The swipe's 16 on a level costing 100 fills
        // the bar to 0.16.
        game.Run("click CheatFieldUp");
        game.Swipe(-4, 0, 4, 0);

        Assert.True(game.Shows("text LevelLabel: Level 1"));
        Assert.True(game.Shows("image LevelBar fill 0.16"));
    }

    [Fact]
    public void OnTheLastFieldTheNewFieldButtonShowsComingSoonAndChangesNothing()
    {
        var game = new Session(setup: () =>
        {
            // RestartLevel 2 is the last field, so Restart shows Coming soon and confirming leaves
            // stage and money as they were.
            PlayerPrefs.SetInt("RestartLevel", 2);
            PlayerPrefsUtils.SetDouble("Money", 40000);
        });

        game.Run("click Restart");
        Assert.True(game.Shows("text ConfirmTitle: Coming soon!"));
        game.Run("click ConfirmOk");

        Assert.Equal(2, GameController.CurrentStage);
        Assert.Equal(40000, Session.Money);
    }

    [Fact]
    public void AStageColoursEachBladeAndItsParticlesFromItsSolidColourOrItsTexturesPixel()
    {
        var game = new Session();
        // On stage 0 every blade uses one solid colour, while the particle spawned by a cut uses a
        // separate, lighter colour.
        Assert.All(Session.Blades, b => Assert.Equal(new Color(0.3f, 0.7f, 0.2f), b.MeshRenderer.sharedMaterial.color));
        game.Swipe(-4, 0, 4, 0);
        Assert.Equal(new Color(0.4f, 0.8f, 0.3f), GameObjectNamed("GrassDestroyParticle(Clone)").GetComponent<ParticleSystem>().startColor);

        // Stage 1 colours blades from its texture. The pixels read alternate between two colours
        // by blade index, even or odd, and each blade's particle colour matches its own.
        new Session(setup: () => PlayerPrefs.SetInt("RestartLevel", 1));

        for (int i = 0; i < 80; i++)
        {
            var expected = i % 2 == 0 ? new Color(0.2f, 0.6f, 0.2f) : new Color(0.5f, 0.8f, 0.3f);
            Assert.Equal(expected, Session.Blades[i].MeshRenderer.sharedMaterial.color);
            Assert.Equal(expected, Session.Field<Color>(Session.Blades[i], "particleColor"));
        }
    }

    [Fact]
    public void TheMoneyViewCountsIncomeUpAndShowsSpendingAtOnce()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 100));
        game.Run("click GrassCost");
        // Spending shows at once: 100 less 10 reads 90 straight away.
        Assert.True(game.Shows("text Money: 90"));

        game.Run("wait 1");
        // Income counts up instead: 16 blades at the raised price of 0.2 add 3.2, which the
        // display reaches only within the next 0.5 s.
        game.Swipe(-4, 0, 4, 0);
        Assert.False(game.Shows("text Money: 93.2"));
        game.Run("wait 0.5");
        Assert.True(game.Shows("text Money: 93.2"));
    }

    [Fact]
    public void TheWindmillTurnsAboutTheUpAxisAtItsSpeed()
    {
        var game = new Session();
        var windmill = GameObjectNamed("Windmill").transform;
        var before = windmill.eulerAngles.y;

        game.Run("wait 1");

        // The windmill turns 90 degrees about the y axis in one simulated second, checked to one
        // decimal place.
        Assert.Equal(90, windmill.eulerAngles.y - before, 1);
    }

    [Fact]
    public void TheBladePriceIsTheGrassCostTimesTheStageMultiplierTimesTenPerPlantTier()
    {
        new Session(setup: () =>
        {
            PlayerPrefs.SetInt("GrassCostLevel", 1);
            PlayerPrefs.SetInt("RestartLevel", 1);
            PlayerPrefs.SetInt("SpeedGrow2Level", 1);
        });

        // Grass cost 2 at level 1, times the stage 1 multiplier of 10, times 10 for one SpeedGrow2
        // plant tier, gives 2 × 10 × 10 = 200.
        Assert.Equal(2 * 10 * 10, Session.Find<GameController>().CostPerGrass);
    }

    [Fact]
    public void SavedLevelsAreClampedToTheTableAndOldSawKeysMoveToDroneKeys()
    {
        var game = new Session(setup: () =>
        {
            // Out-of-range saved levels are clamped. 99 reads as the last GrassCost level, and -3
            // as level 0 with its 10 s regrowth.
            PlayerPrefs.SetInt("GrassCostLevel", 99);
            PlayerPrefs.SetInt("SpeedGrowLevel", -3);
            // The old Saw1Level key is moved to Drone1Level and deleted, and the drone is built at
            // that level with speed 2.6.
            PlayerPrefs.SetInt("Saw1Level", 2);
        });

        Assert.True(game.Shows("text GrassCostCost: MAX (#808080)"));
        Assert.True(game.Shows("text SpeedGrowInfo: Regrowth 10 s"));
        Assert.False(PlayerPrefs.HasKey("Saw1Level"));
        Assert.Equal(2, PlayerPrefs.GetInt("Drone1Level"));
        Assert.Equal(2.6f, Session.Field<float>(Session.Find<Saw>(), "speed"), 3);
    }

    [Fact]
    public void MoneyCannotGoBelowZeroSpendingIsSavedAtOnceAndIncomeAfterTheSaveDelay()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 100));
        var money = Session.Find<CurrencyManager>();

        // A transaction that would take money below zero returns false: -500 from 100 is refused,
        // while -30 passes.
        Assert.False(money.Transaction(-500));
        Assert.True(money.Transaction(-30));
        // Spending is written to the save at once. The +5 income is saved only after a delay,
        // which the 0.6 s wait covers.
        Assert.Equal(70, PlayerPrefsUtils.GetDouble("Money"));
        money.Transaction(5);
        Assert.Equal(70, PlayerPrefsUtils.GetDouble("Money"));
        game.Run("wait 0.6");
        Assert.Equal(75, PlayerPrefsUtils.GetDouble("Money"));
    }

    [Fact]
    public void LevelProgressStopsAtTheLevelsCostAndIsDroppedWhileTheRewardWindowIsOpen()
    {
        var game = new Session();
        var level = Session.Find<LevelController>();

        // Progress is capped at the level's cost, so adding 1000 shows as 10/10.
        level.AddValue(1000);
        Assert.True(game.Shows("text LevelProgress: 10/10"));
        game.Run("click LevelUpButton");
        // Value added while the reward window is open is dropped. So the 5 never reaches level 2,
        // whose cost is 25, and only the later 1 shows.
        level.AddValue(5);
        game.Run("click LevelWindowCollect");
        level.AddValue(1);

        Assert.True(game.Shows("text LevelProgress: 1/25"));
    }

    [Fact]
    public void ACutBladeCanBeCutAgainOnlyPastHalfItsRegrowth()
    {
        var game = new Session();
        var blade = Session.Blades[0];

        // The first cut pays 0.1, and an immediate second cut on the same blade pays nothing.
        blade.Cut(Grass.GrassCutType.Finger);
        blade.Cut(Grass.GrassCutType.Finger);
        Assert.Equal(0.1, Session.Money, 3);
        // Regrowth is 10 s, so at 4.9 s the blade is still short of half and the cut is refused.
        // At 5.1 s it is past half and pays another 0.1.
        game.Run("wait 4.9");
        blade.Cut(Grass.GrassCutType.Finger);
        Assert.Equal(0.1, Session.Money, 3);
        game.Run("wait 0.2");
        blade.Cut(Grass.GrassCutType.Finger);
        Assert.Equal(0.2, Session.Money, 3);
    }

    /// <summary>
    /// Returns the first object Host finds under that name; First throws if there is none.
    /// </summary>
    private static GameObject GameObjectNamed(string name) => (GameObject)Host.Named(name).First();
}
