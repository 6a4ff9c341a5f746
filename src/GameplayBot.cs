/*
 * Plays the game automatically and plots how fast it progresses. Each frame Update refreshes a
 * game-time and real-time clock, samples drone cutting to feed the real-time lines, makes scripted
 * cuts at a fixed rate, and presses the first usable upgrade it is allowed to. Handlers subscribed
 * in Start accept every grow booster, completed level and spawned bonus as they appear. Upgrades,
 * restarts and completed levels go into a GameplayBotStatistic asset when one is assigned. The
 * intervals between presses and between levels are drawn on the upgrade diagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class GameplayBot : MonoBehaviour
{
	// Объекты, отвечающие за диаграммы
	[SerializeField] private DD_DataDiagram diagramUpgrade;
	[SerializeField] private DD_DataDiagram realTimeDiagram;

	// Скрипты, которыми надо "рулить" бот
	[SerializeField] private UpgradePanel panel;
	[SerializeField] private GameController gc;
	[SerializeField] private GrassField field;
	[SerializeField] private Text timeText;
	[SerializeField] private LevelController level;
	[SerializeField] private GrowBuster grow;
	[SerializeField] private BonusesController bonusesController;
	[SerializeField] private GameObject diagrams;

	// Для записи в ассет
	[SerializeField] private GameplayBotStatistic statistic;

	// Конфигурация
	[SerializeField] private float CutPerSecond; // Кусачки

	/// <summary>
	/// When false, Start skips the time scale and event subscriptions, and Update neither cuts nor
	/// upgrades, so only the clock and diagrams run.
	/// </summary>
	[SerializeField] private bool botActive = true; // Вкл\Выкл бот
	[SerializeField] private bool showMPS = true; // Показывать ли диаграмму MPS

	[SerializeField] private bool grabStatistic = true; // Записывать статистику
	/// <summary>
	/// Scripted cuts per second of scaled time; zero turns scripted cutting off.
	/// </summary>
	[SerializeField] private float cutInSecond = 20; // Кусачки
	/// <summary>
	/// Applied to the global Time.timeScale in Start, which scales Time.time and Time.deltaTime,
	/// and so every time the bot records.
	/// </summary>
	[SerializeField] private float timeScale = 1; // На сколько сократить время в игре
	/// <summary>
	/// Upgrade types the bot skips even when their button is interactable.
	/// </summary>
	[SerializeField] private List<UpgradeType> avoidUpgrade = new List<UpgradeType>(); //Улучшить которые нельзя

	[SerializeField, ToggleGroup("recordLevels", "Record Levels Data", CollapseOthersOnExpand = true)]
	private bool recordLevels; // Записывать информацию об уровнях

	[SerializeField, ToggleGroup("recordLevels")]
	private bool debugRecordingLevel;

	[SerializeField, ToggleGroup("recordLevels")]
	private string pathToAssets = "Assets/";

	[SerializeField, ToggleGroup("recordLevels")]
	private string levelNameFormat = "Level Recorded Data {0}";

	[SerializeField, ToggleGroup("recordLevels")]
	private float levelTimeInterval = 45; // Время одного уровня

	[SerializeField, ToggleGroup("recordLevels")]
	private float rewardLevelTimer = 30; // Время одного уровня

	[SerializeField, ToggleGroup("recordLevels")]
	private int maximizeToLevel = 500; // Максимальный лвл, который можно выйграть

	[SerializeField, ToggleGroup("recordLevels")]
	private List<int> levelsPerStage = new List<int>(); // Список лвлов, которые надо сбежать, что бы перейти на стадию

	[SerializeField, ToggleGroup("recordLevels")]
	private List<MoneyTransactionType> levelGradeTransactionTypes = new List<MoneyTransactionType>(); //Транзакции,

	// за которые считается прогресс по уровню

	// Информация о факторах, влияющих на скорость
	private List<float> CutPerSecondList = new List<float>();
	private List<float> times = new List<float>();

	private DateTime startTime; //Предназначено для расчета времени прохода всей игра
	/// <summary>
	/// Leftover scaled time not yet turned into cuts, so the cut rate stays exact across frames of
	/// uneven length.
	/// </summary>
	private float cutTimer; //Предназначено для измерения времени между срабатываняим кусачек
	/// <summary>
	/// Time.time of the previous press; it starts at zero, so the first interval is measured from
	/// Time.time zero.
	/// </summary>
	private float timer; // Предназначено для измерения (Показа подменю | получения бонуса)
	/// <summary>
	/// Time.time of the previous completed level, also starting at zero.
	/// </summary>
	private float levelTimer; // Предназначено для измерения (Завершения уровня)
	/// <summary>
	/// Time.time of the previous frame's grass point, giving that point's x step.
	/// </summary>
	private float lastMPSTime; // Предназначено для измерения (mps бота)

	// Диаграммы
	private DD_Lines lineUpgradeDelta; // Линия для выйгранного уровня или показа подменя
	private DD_Lines lineLevelDelta; // Время для обновления
	private DD_Lines clearedPercent; // Уже выкошенная трава в %
	private DD_Lines grassPerSeconds; // Кол-во кошения травы с кусачек
	private AverageRealtimeLine mps; // Среднее кол-во за последние 60 секунд

	// Информация поля + игровой статы
	private GameplayBotStatistic.FieldStatistic currentFieldStatistic;
	private double maxMoney = double.NegativeInfinity;
	private float nextTimeMoneyRecord; // Предназначено для измерения (Записи максимально кол-ва денег в данный момент)

	// Record levels gameplay
	private double levelIncome; // Количество денег, заработанных за 1 уровень 
	private int currentStage;
	private UpgradeData currentRecordingLevelData;
	private RestartUpgradeButton restartButton;

	private void Start()
	{
		if (botActive)
		{
			Time.timeScale = timeScale;
			grow.stateChanged += OnGrowBusterChangeState;
			level.LevelCompleted += OnLevelCompleted;
			bonusesController.BonusSpawned += OnBonusSpawned;
		}

		// Diagram lines are created whatever botActive is, so Update can plot even when the bot
		// does not play.
		diagrams.SetActive(true);
		startTime = DateTime.Now;

		lineUpgradeDelta = diagramUpgrade.AddLine("Upgrade Delta");
		lineLevelDelta = diagramUpgrade.AddLine("Level Delta");

		mps = new AverageRealtimeLine(realTimeDiagram, realTimeDiagram.AddLine("Money Per Second", Color.red), 60);
		clearedPercent = realTimeDiagram.AddLine("Cleared Percent", Color.cyan);
		grassPerSeconds = realTimeDiagram.AddLine("Grass Per Second", Color.green);

		// Recording is turned off when no asset is assigned, so later code only tests this flag
		// before using statistic.
		grabStatistic = grabStatistic && statistic != null;

		if (grabStatistic)
		{
			// The first field is registered as number 0 starting at time 0; restarts later add
			// fields numbered by the restart button's level.
			currentFieldStatistic = statistic.AddField(0 , 0);
		}

		recordLevels = false; // Отключаем запись уровней

		if (recordLevels)
		{
			gc.MoneyTransactionApply += OnMoneyTransactionApply;
			restartButton = (RestartUpgradeButton) panel.buttons.Find(x => x.type == UpgradeType.Restart);
			StartStageLevelRecording();
		}
	}

	private void Update()
	{
		// Both clocks use the mm:ss format, which shows only the minutes component, so 3725 s
		// reads "02:05".
		timeText.text = "Time in game: " + TimeSpan.FromSeconds(Time.time).ToString("mm\\:ss") + "\nTime in real: " +
		                (DateTime.Now - startTime).ToString("mm\\:ss");

		// Записываем диаграмму
		if (showMPS)
		{
			// Read before lastMPSTime is overwritten below.
			float delta = Time.time - lastMPSTime;

			// Money per second from drones is cuts per second times gc.CostPerGrass; the helper
			// draws one averaged point per 60 calls, that is per 60 frames.
			mps?.AddPoint(field.CutsFromDronesPerSecond * gc.CostPerGrass);
			float cutsPerSecond = field.CutsFromDronesPerSecond;

			times.Add(cutsPerSecond);

			// y is cuts per second relative to field size, times 10: 50 cuts/s on 1000 grasses
			// plots 0.5.
			realTimeDiagram.InputPoint(grassPerSeconds,
				new Vector2(delta, cutsPerSecond / field.GrassesCount * 10f));

			lastMPSTime = Time.time;

			CutPerSecondList.Add(cutsPerSecond);

			if (CutPerSecondList.Count > 0)
			{
				// Running average of every sample since start, so it reacts ever more slowly as
				// frames pile up.
				CutPerSecond = CutPerSecondList.Average();
			}
		}

		if (botActive)
		{
			// Also keeps the 1f / cutInSecond below from dividing by zero.
			if (cutInSecond != 0)
			{
				cutTimer += Time.deltaTime;
				// Example: at 20 cuts/s with 0.12 s accumulated, 2.4 floors to 2 cuts, 0.1 s is
				// subtracted and 0.02 s carries to the next frame.
				int cuts = Mathf.FloorToInt(cutTimer * cutInSecond);

				if (cuts > 0)
				{
					field.CutRandomGrass(cuts);
					cutTimer -= 1f / cutInSecond * cuts;
				}
			}

			// Ищем первую улучшалку, которую можно улучить и не является в блоке запрета

			UpgradeButton upgradeButton = panel.buttons.Find(x =>
			{
				// Buttons are tested in panel order and the first match wins, so at most one press
				// happens per frame.
				return x.Interactable && !avoidUpgrade.Contains(x.type);
			});

		

			if (upgradeButton != null)
			{
				// Restart is pressed through QuietClick and opens a new statistics field instead
				// of logging an upgrade level.
				if (upgradeButton.type == UpgradeType.Restart)
				{
					(upgradeButton as RestartUpgradeButton).QuietClick();

					if (grabStatistic)
					{
						// The field number is the restart button's CurrentLevel read after the
						// click; maxMoney is reset with the new field.
						currentFieldStatistic = statistic.AddField(upgradeButton.CurrentLevel, Time.time);
						maxMoney = double.NegativeInfinity;
					}
				}
				else
				{
					// CurrentLevel is read after OnClick, so the record carries whatever level the
					// button reports once the press is applied.
					upgradeButton.OnClick();

					if (grabStatistic)
					{
						currentFieldStatistic.AddUpgradeLevel(upgradeButton.UpgradeData, upgradeButton.CurrentLevel,
							Time.time);
					}
				}

				// Runs for restarts and upgrades alike, so the plotted interval lies between any
				// two presses.
				OnUpgrade();
			}
		}
	}

	private void OnMoneyTransactionApply(MoneyTransactionType type, double value)
	{
		if (levelGradeTransactionTypes.Contains(type))
		{
			levelIncome += value;
		}
	}

	// Новая запись о первом уровне на новом фликере
	private void StartStageLevelRecording()
	{		
		currentRecordingLevelData = new UpgradeData();
		currentRecordingLevelData.cost = new List<double>();
		currentRecordingLevelData.values = new List<double>();

		levelIncome = 0;
		StartCoroutine(Utilities.CoroutineUtils.Delay(levelTimeInterval, RecordLevel));
	}

	// Записывает уровень
	private void RecordLevel()
	{
		if (currentRecordingLevelData == null)
		{
			if (debugRecordingLevel)
			{
				Debug.LogWarning("currentRecordingLevelData not created.");
			}

			return;
		}

		currentRecordingLevelData.cost.Add(levelIncome);

		double level_value = field.CutsFromDronesPerSecond + cutInSecond;
		level_value *= gc.CostPerGrass;
		level_value *= rewardLevelTimer;

		currentRecordingLevelData.values.Add(level_value);

		if (debugRecordingLevel)
		{
			Debug.Log(
				$"Record {currentRecordingLevelData.cost.Count} level in {currentStage} stage. Cost = {AbbrevationUtility.AbbreviateNumber(levelIncome)}; Value = {AbbrevationUtility.AbbreviateNumber(level_value)};");
		}

		if (currentRecordingLevelData.cost.Count < levelsPerStage[currentStage])
		{
			gc.MoneyTransaction(MoneyTransactionType.LevelIncome,level_value);

			levelIncome = 0;
			StartCoroutine(Utilities.CoroutineUtils.Delay(levelTimeInterval, RecordLevel));
		}
		else
		{
			EndStageLevelRecording();
		}
	}

	// Дополнение данных, если уровень не полностью записан и переход на новую стадию
	private void EndStageLevelRecording()
	{
		if (currentRecordingLevelData == null)
			return;

		// Зацикливаем данные, если не полный
		double deltaCost =
			currentRecordingLevelData.cost[currentRecordingLevelData.cost.Count - 1] /
			currentRecordingLevelData.cost[currentRecordingLevelData.cost.Count - 2];

		double deltaValue =
			currentRecordingLevelData.values[currentRecordingLevelData.values.Count - 1] /
			currentRecordingLevelData.values[currentRecordingLevelData.values.Count - 2];

		while (currentRecordingLevelData.cost.Count < maximizeToLevel)
		{
			double cost =
				currentRecordingLevelData.cost[currentRecordingLevelData.cost.Count - 1] * deltaCost;

			double value =
				currentRecordingLevelData.values[currentRecordingLevelData.values.Count - 1] * deltaValue;

			currentRecordingLevelData.cost.Add(cost);
			currentRecordingLevelData.values.Add(value);
		}

		if (currentStage + 1 < levelsPerStage.Count)
		{
			if (restartButton == null)
			{
				restartButton = (RestartUpgradeButton) panel.buttons.Find(x => x.type == UpgradeType.Restart);
			}

			restartButton.RestartPermanent();
			currentStage++;

			if (grabStatistic)
			{
				currentFieldStatistic = statistic.AddField(currentStage, Time.time);
				maxMoney = double.NegativeInfinity;
			}

			StartStageLevelRecording();
		}
	}

	/// <summary>
	/// Plots the time since the previous press at x step 1, so the upgrade line is indexed by press
	/// count rather than by time; the interval is also appended to times.
	/// </summary>
	private void OnUpgrade()
	{
		float delta = Time.time - timer;

		times.Add(delta);
		timer = Time.time;

		diagramUpgrade.InputPoint(lineUpgradeDelta, new Vector2(1, delta));
	}

	/// <summary>
	/// Every booster that reaches the Show state is activated at once through QuietActivateNormal.
	/// </summary>
	private void OnGrowBusterChangeState(GrowBuster buster, GrowBuster.StateType type)
	{
		if (type == GrowBuster.StateType.Show)
		{
			buster.QuietActivateNormal();
		}
	}

	/// <summary>
	/// The parameter hides the level field, so this acts on whichever controller raised the event;
	/// it records the level and plots the time since the previous completion at x step 1.
	/// </summary>
	private void OnLevelCompleted(LevelController level)
	{
		level.QuietActivateNormal();

		if (grabStatistic)
		{
			currentFieldStatistic.AddLevel(level.LevelData, level.CurrentLevel, Time.time);
		}

		float delta = Time.time - levelTimer;
		levelTimer = Time.time;

		diagramUpgrade.InputPoint(lineLevelDelta, new Vector2(1, delta));
	}

	/// <summary>
	/// Every spawned bonus is activated as soon as it appears.
	/// </summary>
	private void OnBonusSpawned(Bonus newBonus)
	{
		newBonus.Activate();
	}

	/// <summary>
	/// Averages non-overlapping blocks of count samples: history is cleared after each point, so a
	/// point is drawn on every count-th AddPoint, with an x step equal to the Time.time elapsed
	/// since the previous point (since zero for the first).
	/// </summary>
	private class AverageRealtimeLine
	{
		private DD_DataDiagram diagram;
		private DD_Lines line;
		private float time;

		private int count;

		private List<double> history = new List<double>();

		public AverageRealtimeLine(DD_DataDiagram diagram, DD_Lines line, int count)
		{
			this.line = line;
			this.count = count;
			this.diagram = diagram;
		}

		public void AddPoint(double value)
		{
			history.Add(value);

			if (history.Count >= count)
			{
				double average = history.Average();
				history.Clear();

				float delta = Time.time - time;
				time = Time.time;

				diagram.InputPoint(line, new Vector2(delta, (float) average));
			}
		}
	}
}
