using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// The city's money and progress. Keys: Balance (Currencies with Cash, Gold and XP), Level (int),
/// RewardedLevel (int, the last level whose reward was paid), UnprocessedChestGold (double),
/// UnlockedIslands and UnlockedConnections (lists of names), plus TotalMinutesPlayed.
/// XP reaching the next level's threshold raises Level and requests a LevelUpPopupRequest; the
/// popup pays the reward when it closes (GiveLevelUpReward or GiveLevelUpRewardThree).
/// </summary>
public class CIGGameState : GameState
{
    public const string BalanceKey = "Balance";
    public const string LevelKey = "Level";
    public const string RewardedLevelKey = "RewardedLevel";
    public const string UnprocessedChestGoldKey = "UnprocessedChestGold";
    public const string UnlockedIslandsKey = "UnlockedIslands";
    public const string UnlockedConnectionsKey = "UnlockedConnections";

    public const string CashCurrency = "Cash";
    public const string GoldCurrency = "Gold";
    public const string XPCurrency = "XP";

    private const string LevelsFileName = "levels.txt";

    [SerializeField]
    private LevelDefinition[] _levels;
    [SerializeField]
    private int _startCash = 2000;
    [SerializeField]
    private int _startGold = 20;

    /// <summary>
    /// The level table: entry i is level i + 1, with the total XP needed to reach it and the
    /// reward paid on reaching it. Read from Data/levels.txt when not set in the scene.
    /// </summary>
    public LevelDefinition[] Levels
    {
        get
        {
            if (_levels == null || _levels.Length == 0)
            {
                _levels = LoadLevels(Path.Combine(AppContext.BaseDirectory, "Data", LevelsFileName));
            }
            return _levels;
        }
    }

    public Currencies Balance
    {
        get { return GetValue<Currencies>(BalanceKey, Currencies.Zero); }
    }

    public int Level
    {
        get { return GetValue<int>(LevelKey, 1); }
    }

    public decimal UnprocessedChestGold
    {
        get { return (decimal)GetValue<double>(UnprocessedChestGoldKey, 0.0); }
        set { SetValue(UnprocessedChestGoldKey, (double)value); }
    }

    protected override void InitializeValues()
    {
        base.InitializeValues();

        if (GetValue(BalanceKey, null) == null)
        {
            Currencies start = new Currencies(CashCurrency, _startCash) + new Currencies(GoldCurrency, _startGold) + new Currencies(XPCurrency, 0m);
            SetValue(BalanceKey, start);
            SetValue(LevelKey, 1);
            SetValue(RewardedLevelKey, 1);
            SetValue(UnlockedIslandsKey, new List<object> { Island.GoneGreenlands.ToString() });
            SetValue(UnlockedConnectionsKey, new List<object>());
        }
    }

    protected override void Start()
    {
        base.Start();

        // Gold of buy-sign chests that were bought but not collected before the game closed.
        decimal chestGold = UnprocessedChestGold;
        if (chestGold > 0m)
        {
            UnprocessedChestGold = 0m;
            EarnCurrencies(new Currencies(GoldCurrency, chestGold), null);
        }

        // Level-ups whose popup was not closed before the game closed are shown again.
        for (int level = GetValue<int>(RewardedLevelKey, 1) + 1; level <= Level; level++)
        {
            RequestLevelUpPopup(level);
        }
    }

    /// <summary>
    /// The XP still needed to go up the given number of levels from the current XP (0 at the top
    /// of the level table).
    /// </summary>
    public decimal GetXpForLevelsUp(decimal levels)
    {
        int targetLevel = Math.Min(Level + (int)Math.Floor(levels), Levels.Length);
        if (targetLevel < 1)
        {
            return 0m;
        }
        decimal needed = Levels[targetLevel - 1].XP - Balance.GetValue(XPCurrency);
        return Math.Max(0m, needed);
    }

    /// <summary>
    /// Adds a reward the player earned (quests, chests, balloons, daily rewards). It counts in the
    /// CurrenciesEarned stat. The source is the object the reward comes from, or null.
    /// </summary>
    public void EarnCurrencies(Currencies currencies, object source)
    {
        AddToBalance(currencies);
        if (SingletonMonobehaviour<GameStats>.IsAvailable)
        {
            SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddCurrenciesEarned(currencies);
        }
    }

    /// <summary>
    /// Adds bought currencies (purchases, SDK rewards).
    /// </summary>
    public void GiveCurrencies(Currencies currencies)
    {
        AddToBalance(currencies);
    }

    public bool SpendCurrencies(Currencies cost, Action<bool, Currencies> callback)
    {
        return SpendCurrencies(cost, int.MaxValue, callback);
    }

    /// <summary>
    /// Takes cost from the balance and calls back (true, cost). When the balance does not cover
    /// it, nothing is taken, the not-enough-currency popup is requested with the cost,
    /// maxGoldPrice and the callback, and false is returned.
    /// </summary>
    public bool SpendCurrencies(Currencies cost, int maxGoldPrice, Action<bool, Currencies> callback)
    {
        if (Balance.Covers(cost))
        {
            SetValue(BalanceKey, Balance - cost);
            if (SingletonMonobehaviour<GameStats>.IsAvailable)
            {
                SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddCurrenciesSpent(cost);
            }
            FlagInterestingEvent(CIGInterestingRatingTriggerEventType.SpendCurrencies);
            if (callback != null)
            {
                callback(true, cost);
            }
            return true;
        }

        if (SingletonMonobehaviour<PopupManager>.IsAvailable)
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new MoreCashGoldPopupRequest(cost, maxGoldPrice, callback));
        }
        else if (callback != null)
        {
            callback(false, Currencies.Zero);
        }
        return false;
    }

    public void GiveLevelUpReward()
    {
        GiveNextLevelReward(1m);
    }

    /// <summary>
    /// The level-up reward times three (after a watched video).
    /// </summary>
    public void GiveLevelUpRewardThree()
    {
        GiveNextLevelReward(3m);
    }

    public bool IsIslandUnlocked(Island island)
    {
        return GetValue<List<object>>(UnlockedIslandsKey, new List<object>()).Contains(island.ToString());
    }

    public void SetIslandUnlocked(Island island)
    {
        if (!IsIslandUnlocked(island))
        {
            AddToList(UnlockedIslandsKey, island.ToString());
            FlagInterestingEvent(CIGInterestingRatingTriggerEventType.OpenNewIsland);
        }
    }

    public void SetConnectionUnlocked(Island from, Island to)
    {
        AddToList(UnlockedConnectionsKey, from.ToString() + ">" + to.ToString());
    }

    private void AddToList(string key, string entry)
    {
        List<object> list = new List<object>(GetValue<List<object>>(key, new List<object>()));
        if (!list.Contains(entry))
        {
            list.Add(entry);
            SetValue(key, list);
        }
    }

    private void GiveNextLevelReward(decimal factor)
    {
        int rewardedLevel = GetValue<int>(RewardedLevelKey, 1);
        if (rewardedLevel >= Level)
        {
            return;
        }
        rewardedLevel++;
        SetValue(RewardedLevelKey, rewardedLevel);
        Currencies reward = Levels[rewardedLevel - 1].Reward;
        if (reward != null && !reward.IsEmpty())
        {
            EarnCurrencies(reward * factor, null);
        }
    }

    private void AddToBalance(Currencies currencies)
    {
        SetValue(BalanceKey, Balance + currencies);

        decimal xp = Balance.GetValue(XPCurrency);
        int level = Level;
        while (level < Levels.Length && xp >= Levels[level].XP)
        {
            level++;
            SetValue(LevelKey, level);
            RequestLevelUpPopup(level);
            FlagInterestingEvent(CIGInterestingRatingTriggerEventType.LevelUp);
        }
    }

    /// <summary>
    /// Tells the rating prompt's flagging (CIGInterestingEventFlagging) about a moment worth noting.
    /// </summary>
    private static void FlagInterestingEvent(CIGInterestingRatingTriggerEventType eventType)
    {
        if (ServiceLocator.WasRegistered<Messenger>())
        {
            ServiceLocator.Find<Messenger>().Invoke(new InterestingRatingTriggerEvent<CIGInterestingRatingTriggerEventType>(eventType));
        }
    }

    private void RequestLevelUpPopup(int level)
    {
        if (SingletonMonobehaviour<PopupManager>.IsAvailable)
        {
            Currencies reward = Levels[level - 1].Reward ?? Currencies.Zero;
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new LevelUpPopupRequest(level, reward));
        }
    }

    /// <summary>
    /// One level a line, from level 1: the total XP, a tab, and the reward as Currencies text
    /// ("Cash:100,Gold:1"). Lines starting with '#' are comments.
    /// </summary>
    private static LevelDefinition[] LoadLevels(string path)
    {
        List<LevelDefinition> levels = new List<LevelDefinition>();
        if (!File.Exists(path))
        {
            Debug.LogError("Level table not found: " + path);
            levels.Add(new LevelDefinition { XP = 0, Reward = Currencies.Zero });
            return levels.ToArray();
        }

        foreach (string rawLine in File.ReadAllLines(path))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] fields = line.Split('\t');
            Currencies reward;
            if (fields.Length < 2 || !Currencies.TryParse(fields[1].Trim(), out reward))
            {
                reward = Currencies.Zero;
            }
            levels.Add(new LevelDefinition
            {
                XP = int.Parse(fields[0].Trim(), CultureInfo.InvariantCulture),
                Reward = reward
            });
        }
        return levels.ToArray();
    }
}
