// Sounds, analytics, cheats, the gameplay bot, the upgrade table generator, screenshots, web pages and the
// inspector test buttons, run in the player's scene, and the rules they rest on.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UI.ListItems;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a fresh Session, and several use Session.SetField on private fields to
/// force states such as mute or a missing app ID.
/// </summary>
public class ToolAndServiceTests
{
    [Fact]
    public void ASoundButtonPlaysItsSoundAndTheAmbientSoundLoops()
    {
        var game = new Session();
        game.Screen();

        // Clicking the options button plays its own click sound, while the ambient source is
        // already looping.
        game.Run("click OptionsButton");

        Assert.Contains("sounds: OptionsButtonClick", game.Screen());
        var ambient = Session.Find<SoundSettings>().GetAudioSource(SoundType.Ambient);
        Assert.True(ambient.loop && ambient.isPlaying);
    }

    [Fact]
    public void ASoundWithARepeatDelayPlaysAtMostOncePerDelayAndMuteSilencesAll()
    {
        var game = new Session();
        game.Run("wait 1");
        var sounds = SoundsController.Instance;
        var settings = Session.Find<SoundSettings>();
        int Plays(SoundType type) => settings.GetAudioSource(type).plays;

        // CutGrassFinger has a repeat delay, so a second call within it is ignored. SpawnBonus has
        // none and plays both times.
        sounds.Play(SoundType.CutGrassFinger);
        sounds.Play(SoundType.CutGrassFinger);
        sounds.Play(SoundType.SpawnBonus);
        sounds.Play(SoundType.SpawnBonus);
        Assert.Equal(1, Plays(SoundType.CutGrassFinger));
        Assert.Equal(2, Plays(SoundType.SpawnBonus));
        // After 0.12 s the CutGrassFinger delay has passed, and a third call plays.
        game.Run("wait 0.12");
        sounds.Play(SoundType.CutGrassFinger);
        Assert.Equal(2, Plays(SoundType.CutGrassFinger));

        // With soundMute set, both one-shot and looping calls are ignored, so the counts stay as
        // before.
        Session.SetField(sounds, "soundMute", true);
        sounds.Play(SoundType.SpawnBonus);
        sounds.PlayLoop(SoundType.RainSound);
        Assert.Equal(2, Plays(SoundType.SpawnBonus));
        Assert.Equal(0, Plays(SoundType.RainSound));
    }

    [Fact]
    public void EventsReachTheServicesTheyAreSentTo()
    {
        var game = new Session(setup: () =>
        {
            PlayerPrefsUtils.SetDouble("Money", 100);
            PlayerPrefsUtils.SetDouble("GlobalLevelValue", 10);
        });

        // The two taps pass the tutorial, which sends PassedTutorial to all four services.
        game.Run("click GrassCost", "click LevelUpButton", "click LevelWindowCollect", "tap 360 150", "tap 360 150");

        // Each service formats events its own way: GameAnalytics joins stage, name and parameter
        // with colons, while Flurry uses an underscore and braces. The upgrade event is not sent
        // to Facebook.
        Assert.True(Session.Printed("[GameAnalytics] Stage0:GrassCostUpgrade:levelNumber = 1"));
        Assert.True(Session.Printed("[Flurry] Stage0_LevelUp {levelNumber: 1}"));
        Assert.False(Session.Printed("[Facebook] Stage0_GrassCostUpgrade"));
        foreach (var service in new[] { "GameAnalytics", "Flurry", "Facebook", "AppsFlyer" })
            Assert.True(Session.Printed($"[{service}] PassedTutorial"));
    }

    [Fact]
    public void AServiceThatDidNotInitialiseGetsNoEvents()
    {
        new Session();
        var analytics = AnalyticsController.Instance;
        // With the AppsFlyer app ID cleared and its flags reset, the repeated initialisation skips
        // AppsFlyer and logs that the ID is missing.
        Session.SetField(analytics, "appsFlyerAndroidAppID", "");
        Session.SetField(analytics, "appsFlyerInited", false);
        Session.SetField(analytics, "useFB", false);

        AnalyticsController.InitAnalytics();
        // The event is addressed to two services, but only GameAnalytics, which did initialise,
        // prints it.
        AnalyticsController.LogEvent("Probe", new List<AnalyticsController.AnalyticType> { AnalyticsController.AnalyticType.AppsFlyer, AnalyticsController.AnalyticType.GA });

        Assert.True(Session.Printed("[AnalyticsController - InitAppsFlyer] AppsFlyerAndroidAppID not set."));
        Assert.False(Session.Printed("[AppsFlyer] Probe"));
        Assert.True(Session.Printed("[GameAnalytics] Probe"));
    }

    [Fact]
    public void CheatsDoubleTheMoneyCompleteTheLevelAndChangeTheField()
    {
        var game = new Session(cheats: true, setup: () => PlayerPrefsUtils.SetDouble("Money", 50));

        // CheatMoney doubles 50 to 100. CheatLevel then completes level 1 and pays its reward of
        // 5, giving 105.
        game.Run("click CheatMoney");
        Assert.Equal(100, Session.Money);
        game.Run("click CheatLevel");
        Assert.True(game.Shows("text LevelLabel: Level 2"));
        Assert.Equal(105, Session.Money);
        // CheatFieldUp and CheatFieldDown each move one stage, from 0 to 1 and back.
        game.Run("click CheatFieldUp");
        Assert.Equal(1, GameController.CurrentStage);
        game.Run("click CheatFieldDown");
        Assert.Equal(0, GameController.CurrentStage);

        // A session started without cheats has no cheat buttons.
        game = new Session();
        Assert.DoesNotContain(game.Screen(), l => l.StartsWith("button Cheat"));
    }

    [Fact]
    public void TheGameplayBotPlaysByItselfAndRecordsItsDiagramsAndStatistics()
    {
        var game = new Session(bot: true);

        game.Run("wait 30");

        // The bot's clock shows 30 s of game time against a real time under 10 s, because
        // simulated time does not wait.
        Assert.Contains(game.Screen(), l => l.StartsWith("text BotTime: Time in game: 00:30 / Time in real: 00:0"));
        Assert.True(PlayerPrefs.GetInt("GrassCostLevel") > 0);
        // In that time the bot has bought GrassCost and passed the first level. It has also
        // plotted points on its Upgrade Delta line and recorded levels and upgrades for the first
        // field.
        Assert.DoesNotContain(game.Screen(), l => l == "text LevelLabel: Level 1");
        var diagram = Session.Find<DD_DataDiagram>();
        Assert.Equal("Upgrade Delta", diagram.lines[0].name);
        Assert.NotEmpty(diagram.lines[0].points);
        var statistic = (GameplayBotStatistic)Host.Named("BotStatistic").Single();
        Assert.NotEmpty(statistic.fields[0].levels);
        Assert.Contains(statistic.fields[0].upgrades, u => u.upgrade == UpgradeType.GrassCost);
    }

    [Fact]
    public void TheTableGeneratorRebuildsTheListedTablesAndTheButtonsShowTheNewCosts()
    {
        var game = new Session();

        // Generate rebuilds each listed table from its formulas. Drone3 costs triple per level
        // from 200, and its values rise by 0.6 from 2.5, rounded to six places to absorb
        // floating-point error.
        Assert.True(Host.PressButton("UpgradeTableGenerator", "Generate"));
        var drone3 = (UpgradeData)Host.Named("Drone3Data").Single();
        Assert.Equal(new double[] { 200, 600, 1800, 5400 }, drone3.cost);
        Assert.Equal(new[] { 2.5, 3.1, 3.7, 4.3 }, drone3.values.Select(v => System.Math.Round(v, 6)));
        // With only the swipe's 1.6 in hand, the new Drone3 cost of 200 is shown grey as
        // unaffordable.
        game.Swipe(-4, 0, 4, 0);
        Assert.True(game.Shows("text Drone3Cost: 200 (#808080)"));
    }

    [Fact]
    public void AFormulaTheLibraryCannotReadGivesNaN()
    {
        new Session();
        var generator = Host.Named("UpgradeTableGenerator").Single();
        // A value formula the parser cannot read yields NaN for every value. The cost formula
        // still works and gives 540 for Drone1's fourth level.
        Session.SetField(generator, "valueFunction", "f(j,i)=2+*i");

        Host.PressButton("UpgradeTableGenerator", "Generate");

        Assert.All(((UpgradeData)Host.Named("Drone1Data").Single()).values, v => Assert.True(double.IsNaN(v)));
        Assert.Equal(540, ((UpgradeData)Host.Named("Drone1Data").Single()).cost[3]);
    }

    [Fact]
    public void TheScreenshotButtonWritesABlankPngOfTheScreensSize()
    {
        new Session();

        Host.PressButton("ScreenshotTaker", "MakeScreenshot");

        // The capture's file name is the last line printed. The file is read and deleted, then
        // checked against the PNG signature and the width and height fields of its header, which
        // must match the screen.
        var file = Host.Output.Last().Replace("[ScreenCapture] ", "");
        Assert.Matches("^screenshot_[0-9]+\\.png$", file);
        var png = File.ReadAllBytes(file);
        File.Delete(file);
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
        Assert.Equal(new byte[] { 0, 0, 2, 208, 0, 0, 5, 0 }, png.Skip(16).Take(8));
    }

    [Fact]
    public void ThePrivacyButtonOpensItsPageAndSendsItsEventAndWithoutAnAddressDoesNothing()
    {
        var game = new Session();

        game.Run("click PrivacyPolicy");
        // The button prints the opened address and sends its analytics event.
        Assert.True(Session.Printed("[OpenURL] https://example.com/privacy"));
        Assert.True(Session.Printed("[GameAnalytics] OpenPrivacyPolicy"));

        var lines = Host.Output.Count;
        // With the address emptied, the click adds no output at all: neither the page nor the
        // event.
        Session.SetField(Session.Find<OpenURLButton>(), "url", "");
        game.Run("click PrivacyPolicy");
        Assert.Equal(lines, Host.Output.Count);
    }

    [Fact]
    public void TheInspectorButtonsSpawnATestBonusAndWarnThatTheTestSawDoesNotWork()
    {
        new Session();

        // The bonus test button spawns a bonus at (0, 2, 0), while the saw button only prints a
        // warning as the last output line.
        Host.PressButton("Bonuses", "Test Spawn Bonus");
        Host.PressButton("GameController", "Test Create Saw");

        Assert.Equal(new Vector3(0, 2, 0), Session.Find<Bonus>().transform.position);
        Assert.Equal("[Warning] TestCreateSaw not working now.", Host.Output.Last());
    }
}
