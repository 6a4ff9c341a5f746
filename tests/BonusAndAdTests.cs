// Bonuses, boosters, flying money, offline income, the rating prompt, ads, the no-ads purchase and reminders,
// run in the player's scene, and the rules they rest on.
using System;
using System.Collections.Generic;
using System.Linq;
using Boosters;
using Game.Advertisement;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// Each test builds a Session, seeding PlayerPrefs through setup where needed, steps it with script
/// commands such as wait, click, pause, resume and quit, and then checks the screen listing, lines
/// printed by the stub SDKs, Session.Money and fields fetched by name. A new Session with keepPrefs
/// continues from the prefs the last one saved, so restarts and returns after time away can be
/// tested. SecondStart and TutorialPassed seed the prefs of a player past the tutorial; SecondStart
/// also marks the first start and the rating window as done.
/// </summary>
public class BonusAndAdTests
{
    /// <summary>
    /// Sets the static review flag as well as prefs; tests that need the banner from the start use
    /// this, since ads otherwise begin only with the rating window, as
    /// TheRateWindowShowsOnceAfterItsDelayAndAdsStartAfterIt checks.
    /// </summary>
    private static readonly Action SecondStart = () =>
    {
        PlayerPrefs.SetInt("IsFirstOpen", 1);
        ReviewController.IsReviewGameWindowShowed = true;
        TutorialPassed();
    };

    private static void TutorialPassed() => PlayerPrefs.SetInt("PlayerPassedTutorial", 1);

    [Fact]
    public void ACutWhenTheBonusIsDueDropsABombThatFallsShrinksAndWhenTappedCutsTheGrassAround()
    {
        var game = new Session(setup: TutorialPassed);
        var incomes = new List<MoneyTransactionType>();
        // Records the type of every money transaction, so the bomb's payout can be told apart from
        // cut income.
        Session.Find<GameController>().MoneyTransactionApply += (type, value) => incomes.Add(type);
        // Waits past 15 s, the latest first drop time that BonusesDropOnlyWhenDue accepts, so the
        // cut made by this swipe finds a bonus due.
        game.Run("wait 16");
        game.Swipe(-4, 0, 4, 0);
        var bonus = Session.Find<Bonus>();
        // Spawned copies are named after the prefab with (Clone) added.
        Assert.Equal("BombBonus(Clone)", bonus.name);
        Assert.Contains(game.Screen(), l => l.StartsWith("sounds:") && l.Contains("SpawnBonus"));

        // After 4.5 s the bomb has landed between 0.3 and 0.5 high and shrunk below full scale;
        // only then is it checked as tappable at its screen point.
        game.Run("wait 4.5");
        Assert.InRange(bonus.transform.position.y, 0.3f, 0.5f);
        Assert.True(bonus.transform.localScale.x < 1);
        Assert.Contains(game.Screen(), l => l == $"tappable BombBonus(Clone) at {ScreenPoint(bonus.transform.position)}");
        game.Tap(bonus.transform.position);
        // Gives the blast 1.2 s to run before its results are checked.
        game.Run("wait 1.2");

        Assert.Null(Session.Find<Bonus>());
        Assert.Contains(MoneyTransactionType.BombIncome, incomes);
        Assert.Contains(game.Screen(), l => l.StartsWith("sounds:") && l.Contains("BombBonus") && l.Contains("CutGrassBonusBomb"));
    }

    [Fact]
    public void TheBigBangLinesReachTheirFullSizeAtTheEndOfTheirShareOfTheEffect()
    {
        var game = new Session();
        // Index 2 is the bonus whose effect has the lines; the effect prefab is changed before
        // Show, so the shown copy starts with fullLineTime 0.3.
        var bonus = Session.Field<List<BonusesController.BonusSettings>>(Session.Find<BonusesController>(), "prefabs")[2].prefab;
        var prefab = Session.Field<BonusEffect>(bonus, "effectPrefab");
        // fullLineTime is a share of the effect's length: 0.3 × 1.5 s = 0.45 s, so by the 0.5 s
        // waited below the lines are full.
        Session.SetField(prefab, "fullLineTime", 0.3f);

        var effect = prefab.Show(Vector3.zero);
        game.Run("wait 0.5");

        // The lines grow over the first 0.45 s of the 1.5 s effect, to 9.
        Assert.All(Session.Field<List<Transform>>(effect, "linesColliders"), l => Assert.InRange(l.localScale.x, 8.5f, 9));
    }

    [Fact]
    public void BonusesDropOnlyWhenDueOneAtATimeAndOnlyFromTheirRequiredStage()
    {
        new Session(setup: () => PlayerPrefs.SetInt("RestartLevel", 1));
        var bonuses = Session.Find<BonusesController>();
        var settings = Session.Field<List<BonusesController.BonusSettings>>(bonuses, "prefabs");
        // The third bonus has no drop time (-1) at this stage, so only the first two can drop.
        Assert.Equal(-1, settings[2].nextDrop);
        Assert.All(settings.Take(2), s => Assert.InRange(s.nextDrop, Time.time + 7, Time.time + 15));

        // Neither drop time has come, so a trigger drops nothing.
        bonuses.Trigger(Vector3.zero);
        Assert.Null(Session.Find<Bonus>());
        // Makes the second bonus due at once; after it drops, both of the first two times must lie
        // past now, so one drop defers the other as well.
        settings[1].nextDrop = Time.time;
        bonuses.Trigger(Vector3.zero);

        Assert.Equal("CrossBonus(Clone)", Session.Find<Bonus>().name);
        Assert.All(settings.Take(2), s => Assert.True(s.nextDrop > Time.time));
    }

    [Fact]
    public void TheGrowBoosterTabComesAndItsCollectGivesFasterRegrowthWithRainThatSurvivesARestart()
    {
        var game = new Session(setup: TutorialPassed);
        // WaitFor steps the game until the booster tab is shown switched on.
        game.WaitFor(() => game.Shows("button GrowBooster [on]"));

        game.Run("click GrowBooster");
        Assert.True(game.Shows("text GrowWindowTitle: Grow booster"));
        Assert.True(Session.Printed("[Flurry] GrowBoosterClick"));
        // The second after collecting lets the rain start before it is checked.
        game.Run("click GrowWindowCollect", "wait 1");

        Assert.All(Session.Blades, b => Assert.Equal(2, b.GrowSpeedScale));
        Assert.True(game.Shows("particles Rain playing"));
        // 00:5 means 50 to 59 s left; it is matched as a prefix because the seconds keep running.
        Assert.Contains(game.Screen(), l => l.StartsWith("text GrowTimerText: 00:5"));
        Assert.True(Session.Find<SoundSettings>().GetAudioSource(UI.ListItems.SoundType.RainSound).loop);
        // quit ends the session, so the next one, with keepPrefs, has to restore the boost from
        // the saved prefs.
        game.Run("quit");

        game = new Session(keepPrefs: true);
        Assert.True(game.Shows("particles Rain playing"));
        Assert.Contains(game.Screen(), l => l.StartsWith("text GrowTimerText: 00:5"));
        Assert.All(Session.Blades, b => Assert.Equal(2, b.GrowSpeedScale));
        game.Run("quit");

        // Without the multiplier option the duration comes from the window's button, which a restart lacks.
        game = new Session(keepPrefs: true, loaded: () => Session.SetField(Session.Find<GrowBuster>(), "useMultiplier", false));
        Assert.Contains(game.Screen(), l => l.StartsWith("text GrowTimerText: 00:5"));
        Assert.All(Session.Blades, b => Assert.Equal(2, b.GrowSpeedScale));
    }

    [Fact]
    public void AQuietGrowBoostWithoutTheMultiplierOptionRunsForTheNormalTime()
    {
        var game = new Session(setup: TutorialPassed);
        var booster = Session.Find<GrowBuster>();
        // Sets the booster's useMultiplier by name before the boost starts.
        Session.SetField(booster, "useMultiplier", false);

        booster.QuietActivateNormal();
        game.Run("wait 1");

        Assert.True(game.Shows("particles Rain playing"));
        Assert.Contains(game.Screen(), l => l.StartsWith("text GrowTimerText: 00:5"));
    }

    [Fact]
    public void TheGrowBoosterVideoGivesTheRewardMultiplierAndAnEndedBoostStopsTheRain()
    {
        var game = new Session(setup: TutorialPassed);
        game.WaitFor(() => game.Shows("button GrowBooster [on]"));

        game.Run("click GrowBooster", "click GrowWindowVideo");

        // The video gives a speed scale of 3, against 2 for the plain collect.
        Assert.All(Session.Blades, b => Assert.Equal(3, b.GrowSpeedScale));
        game.Run("quit");
        // Moves the saved start 61 s back, so the boost has run out when this session loads; the
        // expired key must then be removed.
        game = new Session(keepPrefs: true, setup: () => PlayerPrefs.SetString("GrowBuster", (DateTime.Now - TimeSpan.FromSeconds(61)).ToString()));
        Assert.False(game.Shows("particles Rain playing"));
        Assert.False(PlayerPrefs.HasKey("GrowBuster"));
    }

    [Fact]
    public void AnAdPauseDuringAGrowBoostMovesItsSavedStartLater()
    {
        var game = new Session(setup: TutorialPassed);
        game.WaitFor(() => game.Shows("button GrowBooster [on]"));
        game.Run("click GrowBooster", "click GrowWindowCollect");
        var booster = Session.Find<GrowBuster>();
        // Saved start of the running boost, read before the ad.
        var started = Session.Field<DateTime>(booster, "startTime");

        // The income booster plays a rewarded video, which stops time as
        // ARewardedVideoPausesTheGameWhileItPlays checks; the saved start must afterwards be later
        // than before.
        game.Run("wait 1", "click IncomeBooster", "wait 0.1");

        Assert.True(Session.Field<DateTime>(booster, "startTime") > started);
    }

    [Fact]
    public void TheIncomeBoosterAfterAVideoDoublesEveryCutForItsDuration()
    {
        var game = new Session(setup: TutorialPassed);
        game.Run("wait 1");
        game.Screen();

        // The click plays the video and starts the boost at once.
        game.Run("click IncomeBooster");
        Assert.Contains("sounds: IncomeBusterActive", game.Screen());
        Assert.Equal(2, Session.Find<IncomeBusterButton>().Multiplier);
        game.Swipe(-4, 0, 4, 0);
        // The last argument makes xUnit compare to 3 decimal places, which absorbs float rounding
        // in the sum.
        Assert.Equal(3.2, Session.Money, 3);

        // 30 s is enough for the boost to run out.
        game.Run("wait 30");
        Assert.Equal(1, Session.Find<IncomeBusterButton>().Multiplier);
        Assert.Contains(game.Screen(), l => l.StartsWith("sounds:") && l.Contains("IncomeBusterDeactive"));
    }

    [Fact]
    public void FlyingMoneyShowsAfterItsDelayAndItsWindowPaysTheAmountOrTwiceAfterAVideo()
    {
        var game = new Session(setup: TutorialPassed);
        // FlyingMoney is in the scene before it shows, so its transform is taken first and reused
        // for both taps.
        var money = Session.Find<FlyingMoney>().transform;
        game.WaitFor(() => game.Screen().Any(l => l.StartsWith("tappable FlyingMoney")));

        game.Tap(money.position);
        Assert.True(game.Shows("text FlyingMoneyWindowCollectText: collect 20"));
        Assert.True(Session.Printed("[GameAnalytics] FlyingMoneyBoosterClick"));
        game.Run("click FlyingMoneyWindowCollect");
        Assert.Equal(20, Session.Money);

        game.WaitFor(() => game.Screen().Any(l => l.StartsWith("tappable FlyingMoney")));
        game.Tap(money.position);
        game.Run("click FlyingMoneyWindowVideo");
        // The 20 already collected plus twice 20 from the video gives 60.
        Assert.Equal(60, Session.Money);
    }

    [Fact]
    public void AStartAfterTimeAwayOffersTheOfflineShareOfTheDroneIncome()
    {
        // Enough money to buy Drone1, Drone3 and a level of OfflineIncome in the run below.
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("Money", 470));
        // quit saves LastIncomePerSecond, the drone income rate the next start pays offline income
        // from.
        game.Run("click Drone1", "click Drone3", "click OfflineIncome", "wait 10", "quit");
        var rate = PlayerPrefsUtils.GetDouble("LastIncomePerSecond");
        Assert.True(rate > 0);

        // LastSession an hour back, so this start counts an hour away.
        game = new Session(keepPrefs: true, setup: () => PlayerPrefs.SetString("LastSession", (DateTime.Now - TimeSpan.FromHours(1)).ToString()));

        // An hour at the share of OfflineIncome's level 1, 0.2; the saved time keeps whole seconds.
        var offered = Session.Field<double>(Session.Find<OfflineIncomeController>(), "currentOfflineIncome");
        // 3600 s × 0.2 = 720 times the rate; 720.4 allows two more seconds, 3602 × 0.2.
        Assert.InRange(offered, rate * 720, rate * 720.4);
        Assert.True(game.Shows("text OfflineWindowCollectText: collect " + AbbrevationUtility.AbbreviateNumber(offered)));
        var money = Session.Money;
        // The video pays twice the offer; the margin of 10 covers what the drones earn meanwhile.
        game.Run("wait 1", "click OfflineWindowVideo");
        Assert.InRange(Session.Money - money, offered * 2 - 1e-6, offered * 2 + 10);
    }

    [Fact]
    public void AResumeAfterTimeAwayOffersTheOfflineIncomeAndCollectPaysIt()
    {
        var game = new Session(setup: () =>
        {
            PlayerPrefsUtils.SetDouble("Money", 420);
            PlayerPrefs.SetInt("SpeedGrow2Level", 1);
        });
        // pause saves the rate as quit does in the test above, while the session stays open for
        // resume.
        game.Run("click Drone1", "click Drone3", "wait 10", "pause");
        var rate = PlayerPrefsUtils.GetDouble("LastIncomePerSecond");
        Assert.True(rate > 0);
        // The drones cut clover, the second plant, at ten times the price.
        Assert.Equal(Session.Find<GameController>().MoneyPerSecondDrone, rate);
        // Written while paused, so resume sees ten minutes away.
        PlayerPrefs.SetString("LastSession", (DateTime.Now - TimeSpan.FromMinutes(10)).ToString());
        var money = Session.Money;

        game.Run("resume");

        // Ten minutes at a share of 0.1; the saved time keeps whole seconds, so up to two more count.
        var offered = Session.Field<double>(Session.Find<OfflineIncomeController>(), "currentOfflineIncome");
        // 600 s × 0.1 = 60 times the rate; 60.2 is 602 s.
        Assert.InRange(offered, rate * 60, rate * 60.2);
        game.Run("click OfflineWindowCollect");
        // The margin of 10 covers drone income earned around the resume.
        Assert.InRange(Session.Money - money, offered - 1e-6, offered + 10);
    }

    [Fact]
    public void OfflineTimeIsCappedAndAShortAbsenceOffersNothing()
    {
        void Away(TimeSpan time)
        {
            // A rate of 2 per second, paid at the base share of 0.1 seen in the resume test.
            PlayerPrefsUtils.SetDouble("LastIncomePerSecond", 2);
            PlayerPrefs.SetString("LastSession", (DateTime.Now - time).ToString());
        }

        var game = new Session(setup: () => Away(TimeSpan.FromHours(10)));
        // 1.44K is 1440 = 2 × 0.1 × 7200, so ten hours away pay as 7200 s.
        Assert.True(game.Shows("text OfflineWindowCollectText: collect 1.44K"));

        game = new Session(setup: () => Away(TimeSpan.FromSeconds(5)));
        // Five seconds away is too short for any offline window.
        Assert.DoesNotContain(game.Screen(), l => l.StartsWith("text OfflineWindow"));
    }

    [Fact]
    public void TheRateWindowShowsOnceAfterItsDelayAndAdsStartAfterIt()
    {
        var game = new Session(setup: TutorialPassed);
        game.Run("wait 29");
        Assert.False(Ad.IsAdEnabled);
        Assert.False(Session.Printed("[Yumi] banner loaded"));

        // Crossing 30 s brings both the rating window and the first banner load.
        game.Run("wait 1.5");
        Assert.True(game.Shows("text RateTitle: Do you like the game? Rate it!"));
        Assert.True(Session.Printed("[Yumi] banner loaded"));
        game.Run("click RateButton");
        // The store link is seen through the line the OpenURL stub prints.
        Assert.True(Session.Printed("[OpenURL] https://play.google.com/store/apps/details?id=com.example.grasscutter"));
        Assert.False(game.Shows("text RateTitle: Do you like the game? Rate it!"));
        game.Run("quit");

        // The window's showing was saved, so the next start enables ads at once and never shows it
        // again.
        game = new Session(keepPrefs: true);
        Assert.True(Ad.IsAdEnabled);
        game.Run("wait 31");
        Assert.False(game.Shows("text RateTitle: Do you like the game? Rate it!"));
    }

    [Fact]
    public void TheBannerMovesTheSafeAreaAndTheCameraFollows()
    {
        var game = new Session(setup: SecondStart);
        // Host.Named finds the SafeArea object by name; its transform is a RectTransform whose
        // bottom offset the banner moves.
        var safeArea = (RectTransform)((GameObject)Host.Named("SafeArea").First()).transform;
        var size = Camera.main.orthographicSize;

        // Half a second lets the banner's load, posted to a later frame, complete.
        game.Run("wait 0.5");

        Assert.True(Session.Printed("[Yumi] banner loaded, shown at the BOTTOM"));
        Assert.Equal(112.5f, safeArea.offsetMin.y);
        Assert.True(Camera.main.orthographicSize > size);
    }

    [Fact]
    public void AnInterstitialFollowsAnUpgradeOnlyWhenDueAndNotSoonAfterAVideo()
    {
        // Counts interstitials by the line the ad stub prints for each.
        int Interstitials() => Host.Output.Count(l => l.Contains("[Yumi] interstitial shown"));
        var game = new Session(setup: () =>
        {
            SecondStart();
            PlayerPrefsUtils.SetDouble("Money", 1e6);
        });

        // At 25 s an upgrade shows no interstitial; 6 s later, at 31 s, the next upgrade does.
        game.Run("wait 25", "click GrassCost");
        Assert.Equal(0, Interstitials());
        game.Run("wait 6", "click GrassCost");
        Assert.Equal(1, Interstitials());
        // The interstitial stops time, and 0.1 s later it runs again.
        Assert.Equal(0, Time.timeScale);
        game.Run("wait 0.1");
        Assert.Equal(1, Time.timeScale);

        // A video 6 s before the upgrade holds the interstitial back even though its interval has
        // passed; 4 s later, 10 s after the video, it shows.
        game.Run("wait 55", "click IncomeBooster", "wait 6", "click GrassCost");
        Assert.Equal(1, Interstitials());
        game.Run("wait 4", "click GrassCost");
        Assert.Equal(2, Interstitials());
    }

    [Fact]
    public void ARewardedVideoPausesTheGameWhileItPlays()
    {
        var game = new Session(setup: () => PlayerPrefsUtils.SetDouble("GlobalLevelValue", 10));
        // Opens the level window and plays its video, which the ad stub finishes at once.
        game.Run("wait 1", "click LevelUpButton", "click LevelWindowVideo");

        Assert.Equal(0, Time.timeScale);
        Assert.True(Session.Printed("[Yumi] rewarded video played to the end"));
        game.Run("wait 0.1");
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void TheAdDebugMenuOpensWithCheats()
    {
        // cheats makes the AdDebug button available.
        var game = new Session(cheats: true);
        game.Run("click AdDebug");
        Assert.True(Session.Printed("[Yumi] debug center shown"));
    }

    [Fact]
    public void TheNoAdsButtonShowsTheStorePriceAndTheStoreAnswersUnpaid()
    {
        var game = new Session(setup: SecondStart);
        Assert.True(game.Shows("text NoAdsCost: $0.99"));

        game.Run("click NoAds", "wait 0.1");

        // Without ApproveNextPurchase the store declines, the error shows as a toast and the
        // button stays.
        Assert.True(Session.Printed("[Toast] Purchase error: Payment Declined."));
        Assert.False(ShopManager.IsNoAdsPurchased);
        Assert.True(game.Shows("button NoAds [on]"));
    }

    [Fact]
    public void AnApprovedNoAdsPurchaseRemovesTheBannerKeepsAdsOffAndHidesTheButton()
    {
        var game = new Session(setup: SecondStart);
        // Makes the store stub approve the next purchase instead of declining it.
        UnityPurchasing.ApproveNextPurchase();

        // Half a second lets the banner load, so its hiding after the purchase can be seen.
        game.Run("wait 0.5", "click NoAds", "wait 0.1");

        Assert.True(ShopManager.IsNoAdsPurchased);
        Assert.True(Session.Printed("[Yumi] banner hidden"));
        Assert.False(game.Shows("button NoAds [on]"));
        Assert.False(Ad.IsAdEnabled);
        game.Run("quit");
        // The saved purchase keeps ads off after a restart: no banner loads and the button stays
        // hidden.
        game = new Session(keepPrefs: true);
        game.Run("wait 1");
        Assert.False(Session.Printed("[Yumi] banner loaded"));
        Assert.False(game.Shows("button NoAds [on]"));
    }

    [Fact]
    public void PauseSchedulesTheComingDaysRemindersAndResumeCancelsThem()
    {
        var game = new Session();
        game.Run("pause");
        // Kept to check that resume cancels exactly as many reminders as pause scheduled.
        var scheduled = Host.Output.Count(l => l.StartsWith("[Notifications] scheduled"));
        Assert.InRange(scheduled, 12, 14);
        game.Run("resume");
        Assert.Equal($"[Notifications] cancelled {scheduled}", Host.Output.Last(l => l.StartsWith("[Notifications] cancelled")));

        // In TestMode the next pause schedules 9 reminders, so the total is the first count plus
        // 9.
        Session.SetField(Session.Find<Notifications>(), "TestMode", true);
        game.Run("pause");
        Assert.Equal(9 + scheduled, Host.Output.Count(l => l.StartsWith("[Notifications] scheduled")));
    }

    /// <summary>
    /// Rounds the projected point to whole pixels in the (x, y) form the screen listing uses for
    /// tappable objects.
    /// </summary>
    private static string ScreenPoint(Vector3 world)
    {
        var point = Camera.main.WorldToScreenPoint(world);
        return $"({point.x:0}, {point.y:0})";
    }
}
