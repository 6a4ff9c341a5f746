/*
 * Stores bot play statistics in an asset, one FieldStatistic per field number. AddField returns
 * the existing entry for a number or creates one stamped with its start time, and every time
 * recorded into that entry is an offset from that start. Each upgrade press and completed level
 * becomes a LevelTime with its price, the step from the previous price and a snapshot of the
 * per-type money totals that AddMoneyType accumulates. TimeSpan setters also write an hh:mm:ss
 * string, the form shown in the inspector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(menuName = "Statistic Recording/Gameplay Bot Statistic",
	fileName = "New Gameplay Bot Statistic")]
public class GameplayBotStatistic : ScriptableObject
{
	public List<FieldStatistic> fields = new List<FieldStatistic>();

	/// <summary>
	/// Looks up by fieldNumber; a repeated index returns the first matching entry and keeps its
	/// original StartTime, ignoring the new time.
	/// </summary>
	public FieldStatistic AddField(int index, float time)
	{
		// Covers a list left null in the asset.
		if (fields == null)
		{
			fields = new List<FieldStatistic>();
		}

		FieldStatistic field = fields.Find(x => x.fieldNumber == index);

		if (field == null)
		{
			field = new FieldStatistic();
			field.fieldNumber = index;
			field.StartTime = TimeSpan.FromSeconds(time);
			fields.Add(field);
		}

		return field;
	}

	[Serializable]
	public class FieldStatistic
	{
		public int fieldNumber;

		public List<LevelTime> levels = new List<LevelTime>();
		public List<UpgradeStatistic> upgrades = new List<UpgradeStatistic>();
		public List<MaxMoneyOnTime> moneyInTime = new List<MaxMoneyOnTime>();

		public List<MoneyTypeValue> moneys = new List<MoneyTypeValue>();

		public TimeSpan startTime;
		public string startTimeView;

		public TimeSpan StartTime
		{
			get { return startTime; }
			set
			{
				startTime = value;
				// hh is only the hours component, so whole days are dropped; 3725 s shows
				// 01:02:05.
				startTimeView = startTime.ToString("hh\\:mm\\:ss");
			}
		}

		/// <summary>
		/// The upgrade entry is keyed by data.upgradeTypedData and created on first use; later
		/// presses append to its times list.
		/// </summary>
		public void AddUpgradeLevel(UpgradeData data, int level, float time)
		{
			TimeSpan currentTime = default(TimeSpan);

			UpgradeStatistic upgrade = upgrades.Find(x => x.upgrade == data.upgradeTypedData);
			if (upgrade == null)
			{
				upgrade = new UpgradeStatistic();
				upgrade.upgrade = data.upgradeTypedData;
				upgrades.Add(upgrade);
			}

			if (levels == null)
			{
				levels = new List<LevelTime>();
			}
			else
			{
				LevelTime lastTime = levels.Find(x => x.level == (level - 1));
				if (lastTime != null)
				{
					currentTime = currentTime - lastTime.Time;
				}
			}

			// Indexed by the level itself, clamped at 0; a level past the end of the cost list
			// throws ArgumentOutOfRangeException.
			double cost = data.cost[Mathf.Max(0, level)];

			// Step between this cost and the one before it; level 0 uses 0 as the base.
			double delta = cost - (level > 0
				? data.cost[Mathf.Max(0, level - 1)]
				: 0);

			// Time is seconds since this field's StartTime. Income sums the Level, GrassIncome and
			// FingerIncome totals, with an absent type counted as 0. With costs [10, 15, 25],
			// level 2 gives price 25 and step 10.
			upgrade.times.Add(new LevelTime
			{
				level = level,
				Time = TimeSpan.FromSeconds(time) - StartTime,
				price = AbbrevationUtility.AbbreviateNumber(cost),
				priceDelta = AbbrevationUtility.AbbreviateNumber(delta),
				money = new MoneySection
				{
					Income = (moneys.Exists(x => x.type == MoneyType.Level)
						         ? moneys.Find(x => x.type == MoneyType.Level).value
						         : 0)
					         + (moneys.Exists(x => x.type == MoneyType.GrassIncome)
						         ? moneys.Find(x => x.type == MoneyType.GrassIncome).value
						         : 0)
					         + (moneys.Exists(x => x.type == MoneyType.FingerIncome)
						         ? moneys.Find(x => x.type == MoneyType.FingerIncome).value
						         : 0),

					LevelIncome = moneys.Exists(x => x.type == MoneyType.Level)
						? moneys.Find(x => x.type == MoneyType.Level).value
						: 0,

					Spending = moneys.Exists(x => x.type == MoneyType.UpgradeDeincome)
						? moneys.Find(x => x.type == MoneyType.UpgradeDeincome).value
						: 0
				}
			});
		}

		/// <summary>
		/// Levels count from one here, so level n is priced at cost[n - 1]. With costs [10, 15,
		/// 25], level 3 gives price 25 and step 10, and level 1 gives price 10 and step 0.
		/// </summary>
		public void AddLevel(UpgradeData data, int level, float time)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds(time) - StartTime;
			TimeSpan deltaTime = timeSpan;

			if (levels == null)
			{
				levels = new List<LevelTime>();
			}
			else
			{
				// DeltaTime is the gap to the first stored entry for the previous level; without
				// one it stays the whole time since the field started.
				LevelTime lastTime = levels.Find(x => x.level == (level - 1));
				if (lastTime != null)
				{
					deltaTime = timeSpan - lastTime.Time;
				}
			}

			double cost = data.cost[Mathf.Max(0, level - 1)];

			double delta = level > 1
				? data.cost[Mathf.Max(0, level - 1)] - data.cost[Mathf.Max(0, level - 2)]
				: 0;

			levels.Add(new LevelTime
			{
				level = level,
				Time = timeSpan,
				DeltaTime = deltaTime,
				price = AbbrevationUtility.AbbreviateNumber(cost),
				priceDelta = AbbrevationUtility.AbbreviateNumber(delta),
				money = new MoneySection
				{
					Income = (moneys.Exists(x => x.type == MoneyType.Level)
						         ? moneys.Find(x => x.type == MoneyType.Level).value
						         : 0)
					         + (moneys.Exists(x => x.type == MoneyType.GrassIncome)
						         ? moneys.Find(x => x.type == MoneyType.GrassIncome).value
						         : 0)
					         + (moneys.Exists(x => x.type == MoneyType.FingerIncome)
						         ? moneys.Find(x => x.type == MoneyType.FingerIncome).value
						         : 0),

					LevelIncome = moneys.Exists(x => x.type == MoneyType.Level)
						? moneys.Find(x => x.type == MoneyType.Level).value
						: 0,

					Spending = moneys.Exists(x => x.type == MoneyType.UpgradeDeincome)
						? moneys.Find(x => x.type == MoneyType.UpgradeDeincome).value
						: 0
				}
			});
		}

		/// <summary>
		/// Appends a money value stamped relative to StartTime, creating the list if it is null.
		/// </summary>
		public void AddMoneyInTime(double money, float time)
		{
			if (moneyInTime == null)
			{
				moneyInTime = new List<MaxMoneyOnTime>();
			}

			moneyInTime.Add(new MaxMoneyOnTime
			{
				money = money,
				Time = TimeSpan.FromSeconds(time) - StartTime,
			});
		}

		/// <summary>
		/// Keeps one running total per MoneyType: the first call creates a zero entry and every
		/// call adds to it, so negative values lower the total.
		/// </summary>
		public void AddMoneyType(MoneyType type, double value)
		{
			if (!moneys.Exists(x => x.type == type))
			{
				moneys.Add(new MoneyTypeValue {type = type});
			}

			moneys.Find(x => x.type == type).value += value;
		}
	}

	[Serializable]
	public class UpgradeStatistic
	{
		public UpgradeType upgrade;
		public List<LevelTime> times = new List<LevelTime>();
	}

	public enum MoneyType
	{
		Level,
		GrassIncome,
		FingerIncome,
		UpgradeDeincome,
	}

	[Serializable]
	public class LevelTime
	{
		public int level;
		[HorizontalGroup("Main Group"), BoxGroup("Main Group/Time")]
		public string TimeView;
		[DisplayAsString, HorizontalGroup("Main Group"), BoxGroup("Main Group/Time")]
		public string DeltaTimeView;
		[HorizontalGroup("Main Group"), BoxGroup("Main Group/Price")]
		public string price;
		[HorizontalGroup("Main Group"), BoxGroup("Main Group/Price")]
		public string priceDelta;

		public MoneySection money;

		private TimeSpan time;
		private TimeSpan deltaTime;

		public TimeSpan Time
		{
			get { return time; }
			set
			{
				time = value;
				TimeView = Time.ToString("hh\\:mm\\:ss");
			}
		}

		public TimeSpan DeltaTime
		{
			get { return deltaTime; }
			set
			{
				deltaTime = value;
				// The leading "+" marks the value as a gap rather than an absolute time.
				DeltaTimeView = "+" + deltaTime.ToString("hh\\:mm\\:ss");
			}
		}
	}

	[Serializable]
	public class MaxMoneyOnTime
	{
		public double money;
		private TimeSpan time;
		public string TimeView;

		public TimeSpan Time
		{
			get { return time; }
			set
			{
				time = value;
				TimeView = Time.ToString("hh\\:mm\\:ss");
			}
		}
	}

	public class MoneyTypeValue
	{
		public MoneyType type;
		public double value;
	}

	[Serializable]
	public class MoneySection
	{
		public double Income;
		public double LevelIncome;
		public double Spending;
	}
}
