/*
 * Runs the grass-cutting idle game. On Start it reads saved upgrade levels from PlayerPrefs,
 * applies them to grass cost, grow speed, grass tier, stage and drones, builds the field and shows
 * offline income. Cut events from the field become money through CostPerGrass and its multipliers,
 * and the same amount counts toward level progress. Upgrade clicks from the panel check the
 * currency, raise and save the level, apply its effect and charge the cost, and a Restart upgrade
 * moves to a new stage and resets every other upgrade. On pause and quit it stores the drone
 * income rate and the current time, and the offline income calculation reads both back on the next
 * start or resume.
 */
using System.Collections.Generic;
using System.Linq;
using Boosters;
using Facebook.Unity;
using Game.Advertisement;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UI;
using UI.ListItems;
using UI.Views;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using Utilities.Patterns;
using static Utilities.CoroutineUtils;

public class GameController : MonoBehaviour
{

    #region Parameters

    /// <summary>
    /// Raised by MoneyTransaction after each change it makes, with the transaction kind and the
    /// signed amount; expenses arrive negative.
    /// </summary>
    public event System.Action<MoneyTransactionType, double> MoneyTransactionApply;
    /// <summary>
    /// Income for one cut blade: the base cost from the GrassCost upgrade, times the stage
    /// multiplier, times ten to the power of the grass tier index. Example: costPerGrass 2,
    /// restartMultiplier 3, tier index 2 gives 2 * 3 * 100 = 600.
    /// </summary>
    public double CostPerGrass => costPerGrass * restartMultiplier *
                                  System.Math.Pow(10, currentGrassPrefabIndex);
    /// <summary>
    /// Upgrade definitions. Lookups go through Find on upgradeTypedData, so the first entry of a
    /// type is the one used, and its values and cost lists are indexed by that upgrade's current
    /// level.
    /// </summary>
    [SerializeField] private List<UpgradeData> datas;
    [SerializeField] private List<GameObject> environments = new();
    [SerializeField, Required] private ScoreView moneyView;
    [SerializeField, Required] private GrassField field;
    [SerializeField, Required] private LevelController level;
    [SerializeField, Required] private IncomeBusterButton incomeBuster;
    [SerializeField, Required] private GrowBuster growBuster;
    [SerializeField, Required] private UpgradePanel upgradePanel;
    /// <summary>
    /// Grass prefabs ordered by tier and indexed by currentGrassPrefabIndex, so the SpeedGrow2,
    /// SpeedGrow3 and SpeedGrow4 branches need at least 2, 3 and 4 entries.
    /// </summary>
    [SerializeField] private List<Grass> plants = new List<Grass>();
    [SerializeField, Required, SceneObjectsOnly] private DronesContainer dronesContainer;
    [SerializeField, Required, SceneObjectsOnly] private CurrencyManager money;

    /// <summary>
    /// Replaced by the GrassCost upgrade value in Start and in SetUpgradeLevel, so the inspector
    /// value applies only until Start rebuilds the grass state.
    /// </summary>
    [SerializeField] private double costPerGrass = 1;
    [UnityEngine.Serialization.FormerlySerializedAs("fingerMultiplier")]
    [SerializeField] float fingerCutIncomeMultiplier = 0.1f;
    [SerializeField] private float timeUpdateMoney = 0.2f;
    [SerializeField] private BonusesController bonusesController;
    [SerializeField, Required, SceneObjectsOnly] private OfflineIncomeController offlineIncomeController;
    [SerializeField, Required] private RateWindow rateWindow;
    /// <summary>
    /// Seconds after Start before the rate window opens, scheduled only while the review window has
    /// not been shown yet.
    /// </summary>
    [SerializeField] private float delayToRate = 60;

    /// <summary>
    /// Indexed by CurrentStage; each entry supplies the stage income multiplier and the field
    /// object shown for that stage.
    /// </summary>
    [SerializeField] private List<StageSettings> stagesSettings = new List<StageSettings>();
    /// <summary>
    /// When true, offline income is calculated without the OfflineIncome upgrade percentage.
    /// </summary>
    [SerializeField] private bool fullOfflineIncome = true;

    [FoldoutGroup("cheatsAndDebug", GroupName = "Cheats & Debug")]
    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable", "Cheats On", CollapseOthersOnExpand = true)]
    private bool cheatsEnable;

    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable")]
    private Button increaseMoneyButton;

    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable")]
    private Button permanentLevelButton;

    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable")]
    private Button fieldUpButton;

    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable")]
    private Button fieldDownButton;

    [SerializeField, ToggleGroup("cheatsAndDebug/cheatsEnable")]
    private Button noAdsOffButton;

    [SerializeField, ToggleGroup("cheatsAndDebug/debugEnable", "Debug On", CollapseOthersOnExpand = true)]
    private bool debugEnable;

    [SerializeField, ToggleGroup("cheatsAndDebug/debugEnable")]
    private Button adDebugButton;

    /// <summary>
    /// Set from the current stage's stageMultiplier whenever the stage changes, and read by
    /// CostPerGrass.
    /// </summary>
    private double restartMultiplier = 1;
    private bool isMoneyChanged;
    double offlineIncome;

    /// <summary>
    /// Static, so it keeps its value across scene loads; Start resets it to 0 before the saved
    /// Restart level sets it again.
    /// </summary>
    static int currentStage;
    public static int CurrentStage => currentStage;

    /// <summary>
    /// Level of each upgrade type, filled once by InitCurrentLevels; the indexer lookups throw for
    /// any type that has no entry in datas.
    /// </summary>
    Dictionary<UpgradeType, int> currentLevels = new Dictionary<UpgradeType, int>();

    /// <summary>
    /// Default speed that RestartGame restores; otherwise it holds the value of the highest
    /// SpeedGrow tier that applies.
    /// </summary>
    private double currentGrassGrowSpeed = 10;
    /// <summary>
    /// Index into plants and the exponent in CostPerGrass; the SpeedGrow2 to SpeedGrow4 upgrades
    /// raise it, and RestartGame returns it to 0.
    /// </summary>
    private int currentGrassPrefabIndex;

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Each cheat button is null-checked, so an unassigned button is skipped. The buttons only
    /// become visible and get their listeners when the matching flag is set.
    /// </summary>
    private void InitCheats()
    {
        if (cheatsEnable)
        {
            increaseMoneyButton?.gameObject.SetActive(true);
            increaseMoneyButton?.onClick.AddListener(() =>
            {
                // Adds the current balance once more, which doubles the money.
                MoneyTransaction(MoneyTransactionType.MoneyCheat, money.CurrentValue);
            });

            permanentLevelButton?.gameObject.SetActive(true);
            permanentLevelButton?.onClick.AddListener(() =>
            {
                level.QuietActivateNormal();
            });

            fieldUpButton?.gameObject.SetActive(true);
            fieldUpButton?.onClick.AddListener(() =>
            {
                // Clamped to one below the Restart upgrade's MaxLevel. Example: stage 2 with
                // MaxLevel 4 gives min(3, 3) = 3, and at stage 3 it stays at 3.
                ChangeField(Mathf.Min(CurrentStage + 1, 
                    datas.Find(x=>x.upgradeTypedData == UpgradeType.Restart).MaxLevel - 1));
            });

            fieldDownButton?.gameObject.SetActive(true);
            fieldDownButton?.onClick.AddListener(() =>
            {
                // Clamped so the stage never goes below 0.
                ChangeField(Mathf.Max(CurrentStage - 1, 0)); 
            });

            noAdsOffButton?.gameObject.SetActive(true);
            noAdsOffButton?.onClick.AddListener(() =>
            {
                ShopManager.DebugChangeNoAdsStatus(!ShopManager.IsNoAdsPurchased);
            });
        }
        if (debugEnable)
        {
            // Debug mode only makes this button visible; no listener is added to it here.
            adDebugButton?.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Public and marked UsedImplicitly because nothing in this class calls it.
    /// </summary>
    [UsedImplicitly]
    public void SetAdDebugMode()
    {
        Ad.CallDebugMode();
    }
    
    /// <summary>
    /// While the review window has not been shown, the subscription shows the banner again as soon
    /// as ReviewWindowShowed reports true.
    /// </summary>
    private void AdSettingsInit()
    {
        Ad.Initialize();
        
        if (Ad.IsAdEnabled)
        {
            Ad.ShowBanner();
        }
        
        if (!ReviewController.IsReviewGameWindowShowed)
        {
            ReviewController.ReviewWindowShowed += b =>
            {
                if (b)
                {
                    Ad.ShowBanner();
                }
            };
        }
    }

    void Start()
    {

        // Reset before the datas loop reads the saved Restart level, so a value kept in the static
        // field from an earlier scene load does not carry over.
        currentStage = 0;

        Ad.IsFirstOpen = true;
        AdSettingsInit();
        
        if (cheatsEnable || debugEnable)
        {
            InitCheats();

        }

        AnalyticsController.InitAnalytics();

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Caps the render height at 1280 and keeps the aspect ratio with integer math, windowed.
        // Example: a 1440 x 2560 screen gives height 1280 and width 1280 * 1440 / 2560 = 720.
        var height = Mathf.Min(Screen.currentResolution.height, 1280);
        Screen.SetResolution(height * Screen.currentResolution.width /
                             Screen.currentResolution.height, height, false);

        // These handlers are attached before money.InitCurrency runs further down, so the panel
        // and the money view both receive the loaded balance.
        money.CurrencyInitialized += current => upgradePanel.UpdateGold(current);
        money.CurrencyChanged += (current, delta) => upgradePanel.UpdateGold(current);

        money.CurrencyInitialized += current => moneyView.Init(current);
        money.CurrencyChanged += (current, delta) =>
        {
            // Spending is shown at once, while gains go through ChangeScore instead.
            if (delta < 0)
            {
                moneyView.ChangeScoreImmediately(delta);
            }
            else
            {
                moneyView.ChangeScore(delta);
            }
        };
        // Every cut on the field goes to OnGrassCut, and every level-up from the level controller
        // goes to OnLevelUp.
        field.GrassCut += OnGrassCut;
        growBuster.busterChanged += field.SetGrowSpeedMultiplier;
        level.LevelUp += OnLevelUp;
        // Shows zero until CurrencyInitialized fires later in Start.
        moneyView.Init(0);

        // Must run before the loop below, which indexes currentLevels for every grass upgrade.
        InitCurrentLevels();
        upgradePanel.OnUpdateClick += OnUpgrade;

        SoundsController.Instance.PlayLoop(SoundType.Ambient);
        
        // Offline income is credited as money and also added to level progress, the same way a cut
        // is counted.
        offlineIncomeController.OfflineIncomeAccrued += income =>
        {
            MoneyTransaction(MoneyTransactionType.OfflineIncome, income);
            level.AddValue(income);
        };

        if (!ReviewController.IsReviewGameWindowShowed)
        {
            // Sets the shown flag when the window opens, so later Starts do not schedule it again.
            StartCoroutine(Delay(delayToRate, () =>
            {
                rateWindow.Show();
                ReviewController.IsReviewGameWindowShowed = true;
            }));
        }

        // Rebuilds the grass state from saved levels. The guards make the highest owned tier win
        // whatever the order of datas: SpeedGrow only sets the speed while the index is 0, and
        // each later tier only applies while the index is at or below its own. Example: SpeedGrow
        // at 3, SpeedGrow2 at 2 and SpeedGrow3 at 0 end with index 1 and SpeedGrow2's values[2].
        datas.Where(x => x.upgradeObjectTypedData == UpgradeObjectType.Grass).ForEach(y =>
        {
            switch (y.upgradeTypedData)
            {
                case UpgradeType.GrassCost:
                    costPerGrass = datas.Find(x =>
                        x.upgradeTypedData == y.upgradeTypedData).values[currentLevels[y.upgradeTypedData]];
                    break;
                case UpgradeType.SpeedGrow:
                    
                    if (currentGrassPrefabIndex == 0)
                    {
                        currentGrassGrowSpeed = y.values[currentLevels[y.upgradeTypedData]];
                    }

                    break;
                case UpgradeType.SpeedGrow2:
                    if (currentLevels[y.upgradeTypedData] > 0 && currentGrassPrefabIndex <= 1)
                    {
                        if (plants.Count < 2)
                        {
                            Debug.LogError("[GameController - Start] Not enough plants. Plants less then 2");
                            // A return inside the ForEach lambda skips only this entry, and Start
                            // goes on with the next upgrade.
                            return;
                        }

                        currentGrassPrefabIndex = 1;
                            
                        currentGrassGrowSpeed = y.values[currentLevels[y.upgradeTypedData]];
                    }
                    break;
                case UpgradeType.SpeedGrow3:
                    if (currentLevels[y.upgradeTypedData] > 0 && currentGrassPrefabIndex <= 2)
                    {
                        if (plants.Count < 3)
                        {
                            Debug.LogError("[GameController - Start] Not enough plants. Plants less then 3");
                            return;
                        }

                        currentGrassPrefabIndex = 2;

                        currentGrassGrowSpeed = y.values[currentLevels[y.upgradeTypedData]];
                    }
                    break;
                case UpgradeType.SpeedGrow4:
                    if (currentLevels[y.upgradeTypedData] > 0 && currentGrassPrefabIndex <= 3)
                    {
                        if (plants.Count < 4)
                        {
                            Debug.LogError("[GameController - Start] Not enough plants. Plants less then 4");
                            return;
                        }

                        currentGrassPrefabIndex = 3;

                        currentGrassGrowSpeed = y.values[currentLevels[y.upgradeTypedData]];
                    }
                    break;
                case UpgradeType.Restart:
                    
                    // stagesSettings needs an entry for every reachable Restart level, or this
                    // index throws.
                    currentStage = currentLevels[y.upgradeTypedData];
                    restartMultiplier = stagesSettings[CurrentStage].stageMultiplier;
                    
                    
                    break;
            }
        });
        
        // Generates the stage's field with the chosen tier's prefab, then gives every blade that
        // tier's speed.
        field.GenerateNewStage(stagesSettings[currentLevels[UpgradeType.Restart]], plants[currentGrassPrefabIndex]);
        field.SetAllGrassesGrowSpeed(currentGrassGrowSpeed);

        var i = 0;
        // Recreates one drone for each drone upgrade whose level is above 0, using that upgrade's
        // value at its level.
        var droneDatas = datas.Where(x => x.upgradeObjectTypedData == UpgradeObjectType.Drone).ToArray();
        while (i < droneDatas.Length)
        {
            var sawUpgradeData = droneDatas[i];
            if (currentLevels[sawUpgradeData.upgradeTypedData] > 0)
            {
                dronesContainer.CreateDrone(sawUpgradeData.upgradeTypedData,
                   datas.Find(x => x.upgradeTypedData == sawUpgradeData.upgradeTypedData).values[currentLevels[sawUpgradeData.upgradeTypedData]]);
            }

            i++;
        }

        UpdateEnvironment();

        money.InitCurrency();
        level.Init(CurrentStage);

        // Runs on every Start, using the rate and time saved at the last pause or quit.
        CalculateAndShowOfflineIncome();
        
        upgradePanel.UpdateLevel(level.CurrentLevel);

        bonusesController.Init(currentLevels[UpgradeType.Restart]);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Callers set currentStage and restartMultiplier first. Assigning 0 to LastIncomePerSecond
    /// bypasses the keep-the-maximum rule of its setter and stores 0.
    /// </summary>
    private void RestartGame()
    {
        currentGrassPrefabIndex = 0;
        currentGrassGrowSpeed = 10;
        LastIncomePerSecond = 0;
        
        level.RestartLevel(CurrentStage);
        upgradePanel.LinkViews(CurrentStage);

        datas.ForEach(x =>
        {
            if (x.upgradeTypedData != UpgradeType.Restart)
            {
                // Level 0 of a drone upgrade does not touch the drone; the drones are removed by
                // ClearAll below.
                SetUpgradeLevel(x.upgradeTypedData, 0, true);
            }
        });
      
        // Subtracts the whole balance straight through the currency manager, so
        // MoneyTransactionApply is not raised for this reset.
        money.Transaction(-money.CurrentValue);
        
        upgradePanel.UpdateLevel(level.CurrentLevel);
        dronesContainer.ClearAll();
        UpdateEnvironment();
        
        // Runs after the reset, so the new field uses plants[0], the first tier.
        field.GenerateNewStage(stagesSettings[CurrentStage], plants[currentGrassPrefabIndex]);

    }
    
    /// <summary>
    /// Hides every stage field, then shows the current one, or the first when CurrentStage is past
    /// the end of the list.
    /// </summary>
    private void UpdateEnvironment()
    {
        stagesSettings.ForEach(x => x.fieldGameObject?.SetActive(false));
     
        if (CurrentStage < stagesSettings.Count){
            stagesSettings[CurrentStage].fieldGameObject?.SetActive(true);
        }
        else
        {
            stagesSettings[0].fieldGameObject?.SetActive(true);
        }
    }

    private void CalculateAndShowOfflineIncome()
    {
        var upgrade = datas.Find(x => x.upgradeTypedData == UpgradeType.OfflineIncome);
        // Uses the full calculation when fullOfflineIncome is set, when no OfflineIncome upgrade
        // exists, or when it has no level.
        if (fullOfflineIncome || upgrade == default || !currentLevels.ContainsKey(UpgradeType.OfflineIncome))
        {
            offlineIncomeController.CalculateOfflineIncome(LastIncomePerSecond, LastSession);
            
        }
        else
        {
            double offlineIncomePercent =
                upgrade.values[currentLevels[UpgradeType.OfflineIncome]];
            // Together with the next line this divides by 10,000. Example: a stored value of 50
            // becomes 0.005.
            offlineIncomePercent /= 100;
            offlineIncomePercent *= 0.01;
            offlineIncomeController.CalculateOfflineIncome(LastIncomePerSecond, offlineIncomePercent, LastSession);
        }
        
        // The window is shown whichever calculation ran.
        offlineIncomeController.ShowWindow();
    }

    /// <summary>
    /// Reads each level from the PlayerPrefs key made of the type name plus "Level", with 0 when
    /// the key is missing. Add throws if datas has two entries of the same type. The panel receives
    /// the data and the Restart level, then each level in turn.
    /// </summary>
    private void InitCurrentLevels()
    {

        datas.ForEach(x =>
        {
            int upgradeLevel = PlayerPrefs.GetInt(x.upgradeTypedData.ToString() + "Level", 0);
            // Если не найдены дроны, но есть пилы, то это небольшие изменения, временное решение
            if (x.upgradeObjectTypedData == UpgradeObjectType.Drone && upgradeLevel == 0)
            {
                // Builds the old key by replacing "Drone" with "Saw" in the key; its value moves
                // to the drone key and the old key is deleted, so this happens only once.
                string upgradeTypeSawString =
                    ((x.upgradeTypedData.ToString() + "Level").Replace("Drone", "Saw"));
                if (PlayerPrefs.HasKey(upgradeTypeSawString))
                {
                    upgradeLevel = PlayerPrefs.GetInt(upgradeTypeSawString, 0);
                    PlayerPrefs.DeleteKey(upgradeTypeSawString);
                    PlayerPrefs.SetInt(x.upgradeTypedData.ToString() + "Level", upgradeLevel);
                }
            }

            // Clamps to 0 through cost.Count - 1 so cost[level] stays in range. Example: a saved 7
            // with five costs gives 4, a negative value gives 0, and an empty cost list gives 0.
            upgradeLevel = Mathf.Max(Mathf.Min(upgradeLevel, x.cost.Count - 1), 0);
            currentLevels.Add(x.upgradeTypedData, upgradeLevel);
        });

        upgradePanel.Init(datas, currentLevels.ContainsKey(UpgradeType.Restart) ? currentLevels[UpgradeType.Restart] : 0);
        datas.ForEach(x => upgradePanel.SetCurrentLevel(x.upgradeTypedData, currentLevels[x.upgradeTypedData]));
    }

    private void SaveCurrentLevels()
    {
        // Writes every level, not only the one that changed, under the same key InitCurrentLevels
        // reads.
        currentLevels.ForEach(x => PlayerPrefs.SetInt(x.Key + "Level", x.Value));
    }

    private void OnGrassCut(Grass grass, Grass.GrassCutType type)
    {
        // Example: CostPerGrass 600 with an income buster multiplier of 2 gives 1200, and a finger
        // cut then pays 1200 * 0.1 = 120.
        var profit = CostPerGrass * incomeBuster.Multiplier;

        if (type == Grass.GrassCutType.Finger)
        {
            profit *= fingerCutIncomeMultiplier;
        }
        
        // A cut type outside these three cases adds no money and plays no sound, but its profit
        // still counts toward level progress below.
        switch (type)
        {
            case Grass.GrassCutType.Saw:
                MoneyTransaction(MoneyTransactionType.DroneIncome, profit);
                SoundsController.Instance.Play(SoundType.CutGrassSaw);
                SoundsController.Instance.Play(SoundType.GrassFallenSaw);
                break;
            case Grass.GrassCutType.Finger:
                MoneyTransaction(MoneyTransactionType.FingerIncome, profit);
                SoundsController.Instance.Play(SoundType.CutGrassFinger);
                SoundsController.Instance.Play(SoundType.GrassFallenFinger);
                break;
            case Grass.GrassCutType.BombBonus:
                MoneyTransaction(MoneyTransactionType.BombIncome, profit);
                SoundsController.Instance.Play(SoundType.CutGrassBonusBomb);
                SoundsController.Instance.Play(SoundType.GrassFallenBomb);
                break;
        }
        // Level progress gets the same profit that was paid out.
        level.AddValue(profit);
        
        // Passes the blade's target position to the bonuses controller after every cut.
        bonusesController.Trigger(grass.TargetPosition);
    }

    /// <summary>
    /// Drone income only: it includes neither the income buster nor finger cuts. Pause and quit
    /// save it as LastIncomePerSecond.
    /// </summary>
    public double MoneyPerSecondDrone => field.CutsFromDronesPerSecond * CostPerGrass;
    
    /// <summary>
    /// Stored in PlayerPrefs. A non-zero assignment keeps the larger of the new and stored values,
    /// so the rate only rises until 0 is assigned. Example: stored 50, assign 30, it stays 50;
    /// assign 0, it becomes 0.
    /// </summary>
    static double LastIncomePerSecond
    {
        get => PlayerPrefsUtils.GetDouble("LastIncomePerSecond");
        set => PlayerPrefsUtils.SetDouble("LastIncomePerSecond",
            value == 0 ? value : System.Math.Max(value, LastIncomePerSecond));
    }

    /// <summary>
    /// Saved with DateTime.ToString; a missing or unparsable value returns the current time, which
    /// makes the offline gap about zero.
    /// </summary>
    static System.DateTime LastSession
    {
        get
        {
            if (System.DateTime.TryParse(PlayerPrefs.GetString("LastSession", ""), out var result))
            {
                return result;
            }
            
            return System.DateTime.Now;
        }
        set => PlayerPrefs.SetString("LastSession", value.ToString());
    }
    
    /// <summary>
    /// The affordability check runs for every cost type, but the charge is taken only for money
    /// upgrades. The level is raised before the analytics event, so the event reports the new
    /// level.
    /// </summary>
    void OnUpgrade(UpgradeType type)
    {
        var upgrade = datas.Find(x => x.upgradeTypedData == type);
        if (upgrade == default)
        {
            Debug.LogError("[Game Controller - OnUpgrade] Not find upgrade data. Upgrade type = " + type);
            return;
        }

        // Read at the level before the increment; the clamp in InitCurrentLevels keeps this index
        // inside cost.
        var cost = upgrade.cost[currentLevels[type]];
       
        if (!money.CanTransaction(-cost))
        {
            Debug.LogError($"[Game Controller - OnUpgrade] Not enough currency. Current currency value = {money.CurrentValue}, Cost = {cost}");
            return;
        }

        currentLevels[type]++;
        
        if (type == UpgradeType.Restart)
        {
            string analyticEvent = $"Stage{CurrentStage}_{type.ToString()}Upgrade";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("levelNumber", (currentLevels[type]).ToString());
            List<AnalyticsController.AnalyticType> types = new List<AnalyticsController.AnalyticType>();
            // Restart upgrades are sent to these four analytics services by name; other upgrades
            // use LogEventWithParameters without a service list.
            types.Add(AnalyticsController.AnalyticType.Flurry);
            types.Add(AnalyticsController.AnalyticType.FB);
            types.Add(AnalyticsController.AnalyticType.GA);
            types.Add(AnalyticsController.AnalyticType.AppsFlyer);
            AnalyticsController.LogEventWithParameters(analyticEvent, parameters, types);
        }
        else
        {
            string analyticEvent = $"Stage{CurrentStage}_{type.ToString()}Upgrade";
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("levelNumber", (currentLevels[type]).ToString());
            AnalyticsController.LogEventWithParameters(analyticEvent, parameters);
        }

        // For Restart this reaches RestartGame, which empties the balance before the charge below
        // is made.
        SetUpgradeLevel(type, currentLevels[type]);

        if (upgrade.costType == UpgradeCostType.Money)
        {
            MoneyTransaction(MoneyTransactionType.UpgradeExpense, -cost);
        }

        Ad.ShowInterstitial();
    }

    /// <summary>
    /// Stores and saves the level, then updates the panel. A drone upgrade above level 0 passes its
    /// value to the drone. Grass upgrades change the cost, the speed or the tier, and Restart moves
    /// to the given stage and resets the game.
    /// </summary>
    private void SetUpgradeLevel(UpgradeType type, int upgradeLevel, bool quietly = false)
    {
        currentLevels[type] = upgradeLevel;
        SaveCurrentLevels();
        upgradePanel.SetCurrentLevel(type, currentLevels[type]);
        var currentUpgradeData =
            datas.Find(x => x.upgradeTypedData == type);
        if (currentUpgradeData.upgradeObjectTypedData == UpgradeObjectType.Drone)
        {
            if (upgradeLevel > 0)
            {
                dronesContainer.SetDroneParameters(type,
                    datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]], true);
            }
        }
        else
        {
            switch (type)
            {
                case UpgradeType.GrassCost:
                    costPerGrass = datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]];
                    break;
                case UpgradeType.SpeedGrow:
                    if (currentGrassPrefabIndex == 0)
                    {
                        currentGrassGrowSpeed =
                            datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]];
                    }

                    break;
                case UpgradeType.SpeedGrow2:
                    if (upgradeLevel > 0 && currentGrassPrefabIndex <= 1)
                    {
                        // The field regenerates only when moving up to a new tier; buying another
                        // level of the current tier changes only the speed.
                        if (currentGrassPrefabIndex < 1)
                        {
                            if (plants.Count < 2)
                            {
                                Debug.LogError("[GameController - SetUpgradeLevel] Not enough plants. Plants less then 2");
                                // This break leaves the whole switch without changing the tier or
                                // speed, but the current speed is still reapplied below.
                                break;
                            }
                            currentGrassPrefabIndex = 1;
                            field.GenerateGrass(plants[currentGrassPrefabIndex]);
                        }

                        currentGrassGrowSpeed =
                            datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]];
                    }

                    break;
                case UpgradeType.SpeedGrow3:
                    if (upgradeLevel > 0 && currentGrassPrefabIndex <= 2)
                    {
                        if (currentGrassPrefabIndex < 2)
                        {
                            if (plants.Count < 3)
                            {
                                Debug.LogError("[GameController - SetUpgradeLevel] Not enough plants. Plants less then 3");
                                break;
                            }
                            currentGrassPrefabIndex = 2;
                            field.GenerateGrass(plants[currentGrassPrefabIndex]);
                        }

                        currentGrassGrowSpeed =
                            datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]];
                    }

                    break;
                case UpgradeType.SpeedGrow4:
                    if (upgradeLevel > 0 && currentGrassPrefabIndex <= 3)
                    {
                        if (currentGrassPrefabIndex < 3)
                        {
                            if (plants.Count < 4)
                            {
                                Debug.LogError("[GameController - SetUpgradeLevel] Not enough plants. Plants less then 4");
                                break;
                            }
                            currentGrassPrefabIndex = 3;
                            field.GenerateGrass(plants[currentGrassPrefabIndex]);
                        }

                        currentGrassGrowSpeed =
                            datas.Find(x => x.upgradeTypedData == type).values[currentLevels[type]];
                    }
                    break;
                case UpgradeType.Restart:
                    // The new stage must be set before RestartGame, which reads CurrentStage.
                    currentStage = upgradeLevel;
                    restartMultiplier = stagesSettings[CurrentStage].stageMultiplier;
                    RestartGame();
                    break;
            }

            // Reapplies the current speed to every blade after any SpeedGrow upgrade, including
            // when a tier check skipped the change.
            if (type == UpgradeType.SpeedGrow ||
                type == UpgradeType.SpeedGrow2 || type == UpgradeType.SpeedGrow3 || type == UpgradeType.SpeedGrow4
            )
            {
                field.SetAllGrassesGrowSpeed(currentGrassGrowSpeed);
            }
        }
    }

    /// <summary>
    /// Moves the panel and the game to another stage without changing the Restart level in
    /// currentLevels or in PlayerPrefs.
    /// </summary>
    private void ChangeField(int field)
    {
        currentStage = field;
        upgradePanel.SetCurrentLevel(UpgradeType.Restart, CurrentStage);
        restartMultiplier = stagesSettings[CurrentStage].stageMultiplier;
        RestartGame();
    }

    #endregion

    #region Debug

    [Button("Test Create Saw")]
    private void TestCreateSaw()
    {
        Debug.LogWarning("TestCreateSaw not working now.");
    }

    #endregion

    #region Events

    void OnLevelUp(double value)
    {
        MoneyTransaction(MoneyTransactionType.LevelIncome, value);
        
        // Logged on every level-up with the stage number in the event name and the new level as a
        // parameter.
        string analyticLevel = $"Stage{CurrentStage}_LevelUp";
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("levelNumber", (level.CurrentLevel).ToString());

        AnalyticsController.LogEventWithParameters(analyticLevel, parameters);

        if (CurrentStage == 0)
        {
            // On stage 0 only, levels 9, 19 and 29 send an extra event to four services, named one
            // level higher. Example: level 19 sends stage0_level20.
            if (level.CurrentLevel == 9 || level.CurrentLevel == 19
                                        || level.CurrentLevel == 29)
            {
                string level0 = $"stage0_level{level.CurrentLevel + 1}";
                
                List<AnalyticsController.AnalyticType> types = new List<AnalyticsController.AnalyticType>();
                types.Add(AnalyticsController.AnalyticType.Flurry);
                types.Add(AnalyticsController.AnalyticType.FB);
                types.Add(AnalyticsController.AnalyticType.GA);
                types.Add(AnalyticsController.AnalyticType.AppsFlyer);
                
                AnalyticsController.LogEvent(level0, types);
            }
        }
        
        // Refreshes the panel after the level change.
        upgradePanel.UpdateLevel(level.CurrentLevel);
    }

    #endregion

    #region Application

    private void OnApplicationQuit()
    {
        // The same values are also saved on pause, so a session that ends through either path
        // leaves a rate and a time behind.
        LastIncomePerSecond = MoneyPerSecondDrone;
        LastSession = System.DateTime.Now;
    }

    /// <summary>
    /// Set on the first pause callback, which is then ignored regardless of its status.
    /// </summary>
    private bool firstPause;

    void OnApplicationPause(bool pauseStatus)
    {
        if (!firstPause)
        {
            firstPause = true;
            return;
        }
        
        if (pauseStatus)
        {
            LastIncomePerSecond = MoneyPerSecondDrone;
            LastSession = System.DateTime.Now;
        }
        else
        {
            // On resume the offline income is calculated from the rate and time saved when the app
            // was paused.
            CalculateAndShowOfflineIncome();
        }
    }

    #endregion

    /// <summary>
    /// Changes the currency by the signed amount, then reports the change through
    /// MoneyTransactionApply; negative values spend.
    /// </summary>
    public void MoneyTransaction(MoneyTransactionType type, double value)
    {
        money.Transaction(value);
        MoneyTransactionApply?.Invoke(type, value);
    }
}
