/*
 * Picks a few daily quests from the children of a quest node in the dependency tree, keeps their
 * identifiers, the last seen day and a day counter in game storage, and rerolls them when the day
 * changes. Start rebuilds the saved selection and then calls ResetQuestsIfNecessary, which
 * compares the stored day with the current one. On a new day or a forced reset it updates the play
 * streak, draws quests by weighted random without replacement, randomizes each quest's target and
 * reward, and writes the state back. Day-change notifications reach the reset through a coroutine
 * that waits half a second, and UpdatedEvent fires after each restore or reroll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Engine.DependencyTree;
using IXBERO.Core;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

public sealed class CIGDailyQuestManager : SingletonMonobehaviour<CIGDailyQuestManager> {

    public delegate void DailyQuestUpdated();

    /// <summary>
    /// Keys into the Game-lifecycle storage root: the previous key holds a Daily.Day, the active
    /// key a list of quest identifiers, and the days key an int.
    /// </summary>
    private const string PreviousDayKey = "RWDailyQuestManager.PreviousDay";
    private const string ActiveQuestsKey = "RWDailyQuestManager.ActiveQuests";
    private const string DaysPassedKey = "RWDailyQuestManager.DaysPassed";
    
    private const string DailyQuestsDependencyIdentifier = "daily_quests";
    /// <summary>
    /// With _daysPassed at 0 this gives "daily_quests_day_1"; GetCurrentDayDependency falls back to
    /// the generic node when no such node exists.
    /// </summary>
    private const string FixedDailyQuestsDependencyIdentifierTemplate = "daily_quests_day_{0}";


    // Stuff
    [SerializeField]
    private int _dailyQuestCount = 3;

    /// <summary>
    /// Every entry stays subscribed to its AchievedChangedEvent until ClearActiveQuests runs or the
    /// quest is achieved.
    /// </summary>
    private List<Dependency> _activeQuests = new List<Dependency>();
    private CIGGameStats _gameStats;
    /// <summary>
    /// Set by Start or ForceReset and cleared by the next ResetQuestsIfNecessary, which then
    /// rerolls even on the same day.
    /// </summary>
    private bool _forceReset;
    /// <summary>
    /// Counts day changes seen after the first stored day; it picks which fixed per-day quest node
    /// is used.
    /// </summary>
    private int _daysPassed;

    #region Initialization

    public event DailyQuestUpdated UpdatedEvent;

    private void FireUpdatedEvent() {
        if (UpdatedEvent != null) {
            UpdatedEvent();
        }
    }

    private void Start() {
        Dictionary<string, object> storageRoot = Storage.Get(StorageLifecycle.Game).Root;
        if (storageRoot.ContainsKey(ActiveQuestsKey) && !storageRoot.ContainsKey(DaysPassedKey)) {
            // update from an older version that didn't count days
            _daysPassed = -1;
        } else {
            // The stored value is cast back from object, so it must have been saved as an int.
            _daysPassed = (int)storageRoot.Get(DaysPassedKey, 0);
        }
        List<object> activeQuestsIDs = (List<object>)storageRoot.Get(ActiveQuestsKey,
                                                                         new List<object>());

        // Unsubscribes from any earlier selection before rebuilding it.
        ClearActiveQuests();
        var currentDayDependency = GetCurrentDayDependency();
        // Restores the selection: children named in the saved list are resubscribed and activated,
        // and every other child is deactivated. Saved identifiers that match no child are dropped.
        for (int i = 0, icount = currentDayDependency.Children.Count; i < icount; i++) {
            var dependency = currentDayDependency.Children[i];
            if (activeQuestsIDs.Contains(dependency.Identifier)) {
                dependency.AchievedChangedEvent += OnQuestAchieved;
                _activeQuests.Add(dependency);
                dependency.IsActive = true;
            } else {
                dependency.IsActive = false;
            }
        }
        FireUpdatedEvent();

        // This checks the number of saved identifiers, not the number that matched, and forces a
        // reroll even when the day is unchanged.
        if (activeQuestsIDs.Count > _dailyQuestCount) {
            // this shouldn't happen
            _forceReset = true;
        }

        ResetQuestsIfNecessary();

        // Subscribed only after the first check, so a change during Start cannot trigger a second
        // reroll.
        Singleton<Daily>.Instance.CurrentDayChanged += OnCurrentDayChanged;
    }

    protected override void OnDestroy() {
        // Daily may already be torn down when this object is destroyed, so the unsubscribe is
        // skipped then.
        if (Singleton<Daily>.IsAvailable) {
            Singleton<Daily>.Instance.CurrentDayChanged -= OnCurrentDayChanged;
        }
        base.OnDestroy();
    }

    #endregion

    #region Public Methods

    public void ForceReset() {
        _forceReset = true;
        ResetQuestsIfNecessary();
    }

    public int ActiveQuestsAmount {
        get { return _activeQuests.Count; }
    }

    /// <summary>
    /// Returns null for an index outside the range instead of throwing.
    /// </summary>
    public Dependency GetActiveQuestAt(int index) {
        if (index >= 0 && index < ActiveQuestsAmount) {
            return _activeQuests[index];
        }
        return null;
    }

    public bool IsActiveDailyQuest(Dependency quest) {
        return _activeQuests.Contains(quest);
    }

    #endregion

    #region Internal Stuff

    private IEnumerator ResetQuestsIfNecessaryRoutine() {
        yield return new WaitForSeconds(0.5f);
        ResetQuestsIfNecessary();
    }

    private Dependency GetCurrentDayDependency() {
        string identifier = string.Format(FixedDailyQuestsDependencyIdentifierTemplate,
                                          _daysPassed + 1);
        DependencyTree dependencyTree = DependencyTree.Instance;
        if (!dependencyTree.ContainsDependency(identifier)) {
            identifier = DailyQuestsDependencyIdentifier;
        }
        return dependencyTree[identifier];
    }

    private void ResetQuestsIfNecessary() {
        Dictionary<string, object> storageRoot = Storage.Get(StorageLifecycle.Game).Root;
        // Null on a first run; object.Equals(null, day) is false, so quests are drawn, but the
        // streak and day counter stay untouched.
        Daily.Day previousDay = (Daily.Day)storageRoot.Get(PreviousDayKey, null);
        Daily.Day currentDay = Singleton<Daily>.Instance.CurrentDay;
        // need to compare only days
        bool isNewDay = !object.Equals(previousDay, currentDay);
        if (isNewDay || _forceReset) {
            _forceReset = false;
            if (isNewDay && previousDay != null) {
                _daysPassed++;
                CIGGameStats gameStats = SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>();
                // Only the calendar gap counts: consecutive days give 1 and extend the streak,
                // while a gap of 2 or more resets it.
                TimeSpan dayDiff = currentDay.UtcDate - previousDay.UtcDate;
                if (dayDiff.TotalDays > 1) {
                    gameStats.ResetDaysPlayedStreak();
                } else {
                    gameStats.AddDaysPlayedStreak(1);
                }
            }
            DependencyTree dependencyTree = DependencyTree.Instance;
            // Copied so that the removals below do not change the tree's own child list.
            List<Dependency> dependencies = new List<Dependency>(GetCurrentDayDependency().Children);
            
            // get weight
            List<float> weights = new List<float>(dependencies.Count);
            float totalWeight = 0;
            for (int i = 0, icount = dependencies.Count; i < icount; i++) {
                Dependency dependency = dependencies[i];
                string property = dependency.GetProperty("weight");
                float weight;
                // A missing or unparsable weight counts as 1.0.
                if (string.IsNullOrEmpty(property) ||
                    !float.TryParse(property, NumberStyles.Float,
                                    CultureInfo.InvariantCulture, out weight)) {
                    weight = 1.0f;
                }
                weights.Add(weight);
                totalWeight += weight;
            }
            
            // clear previous state
            ClearActiveQuests();
            // add quests
            for (int i = 0; i < _dailyQuestCount && dependencies.Count > 0; i++) {
                // Weights 1, 2, 1 give a total of 4; rand 2.5 passes the running sums 1 and 3, so
                // index 1 is chosen. The default of the last index covers rand equal to the total,
                // which the float range can return.
                float rand = UnityEngine.Random.Range(0, totalWeight);
                float wsum = 0;
                int index = dependencies.Count - 1;
                for (int j = 0, jcount = dependencies.Count; j < jcount; j++) {
                    wsum += weights[j];
                    if (rand < wsum) {
                        index = j;
                        break;
                    }
                }
                Dependency quest = dependencies[index];
                quest.AchievedChangedEvent += OnQuestAchieved;
                _activeQuests.Add(quest);
                // Removing the picked weight and quest means each one is drawn at most once, and
                // the next draw uses only the remaining weight.
                totalWeight -= weights[index];
                weights.RemoveAt(index);
                dependencies.RemoveAt(index);
            }
            
            // All activation changes and resets below happen between BeginMutating and
            // EndMutating.
            dependencyTree.BeginMutating();
            
            // deactivate all quests
            for (int i = 0, icount = dependencies.Count; i < icount; i++) {
                // After the draws, dependencies holds only the children that were not picked.
                dependencies[i].IsActive = false;
            }
            
            int questsCount = _activeQuests.Count;
            var properties = new Dictionary<string, string>();
            // randomize
            for (int i = 0; i < questsCount; i++) {
                Dependency rootDependency = _activeQuests[i];
                // The first child of each quest is read as the collect target whose values are
                // randomized.
                var collectDependency = rootDependency.Children[0];
                properties.Clear();
                const string possibleValuesKey = "possible-values";
                string possibleValues = collectDependency.GetProperty(possibleValuesKey);
                if (! string.IsNullOrEmpty(possibleValues)) {
                    // One index v selects both lists, so entries pair by position: "10|20|30" with
                    // "a|b|c" and v = 1 give min "20" and reward "b". When the sizes differ, only
                    // min is set and an error is logged.
                    string[] valuesAndRewards = possibleValues.Split('|');
                    int v = UnityEngine.Random.Range(0, valuesAndRewards.Length);
                    properties["min"] = valuesAndRewards[v];
                    const string possibleRewardsKey = "possible-rewards";
                    string possibleRewards = collectDependency.GetProperty(possibleRewardsKey);
                    if (! string.IsNullOrEmpty(possibleRewards)) {
                        string[] rewardAndFlags = possibleRewards.Split('|');
                        if (rewardAndFlags.Length == valuesAndRewards.Length) {
                            properties["reward"] = rewardAndFlags[v];
                        } else {
                            Debug.LogErrorFormat("Possible Reward and Value lists of '{0}' have different sizes ({1} vs {2})!",
                                                 collectDependency.Identifier,
                                                 valuesAndRewards.Length, 
                                                 rewardAndFlags.Length);
                        }
                    }
                }
                // With no possible values, properties stays empty and the target resets without
                // overrides.
                collectDependency.Reset(properties);
                rootDependency.Reset(null);
                rootDependency.IsActive = true;
            }
            dependencyTree.EndMutating();

            questsCount = _activeQuests.Count;
            // Saves the identifiers for Start to restore and sends one "Assigned" analytics event
            // per quest.
            var identifiers = new List<object>(questsCount);
            for (int i = 0; i < questsCount; i++) {
                identifiers.Add(_activeQuests[i].Identifier);
                Singleton<MultiplatformManager>.Instance.NativeBindings.GoogleAnalyticsSendEvent(
                    "DailyQuests",
                    _activeQuests[i].Identifier,
                    "Assigned",
                    1
                );
            }
            storageRoot[ActiveQuestsKey] = identifiers;
            // Storing the current day makes later calls on the same day do nothing unless a reset
            // is forced.
            storageRoot[PreviousDayKey] = currentDay;
            storageRoot[DaysPassedKey] = _daysPassed;
            FireUpdatedEvent();
        }
    }

    private void OnCurrentDayChanged(Daily.Day previousDay, Daily.Day newDay) {
        // The event's day arguments are ignored; the routine reads both days itself after the
        // delay.
        StartCoroutine(ResetQuestsIfNecessaryRoutine());
    }

    private void ClearActiveQuests() {
        for (int i = 0, icount = _activeQuests.Count; i < icount; i++) {
            _activeQuests[i].AchievedChangedEvent -= OnQuestAchieved;
        }
        _activeQuests.Clear();
    }

    /// <summary>
    /// Only a change to achieved counts; the handler then unsubscribes, so each assignment reports
    /// "Achieved" at most once.
    /// </summary>
    private void OnQuestAchieved(Dependency quest, bool achieved) {
        if (achieved) {
            if (Singleton<MultiplatformManager>.IsAvailable) {
                Singleton<MultiplatformManager>.Instance.NativeBindings.GoogleAnalyticsSendEvent(
                    "DailyQuests",
                    quest.Identifier,
                    "Achieved",
                    1
                );
            }
            quest.AchievedChangedEvent -= OnQuestAchieved;
        }
    }

    #endregion
}
