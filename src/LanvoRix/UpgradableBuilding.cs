/*
 * Tracks a building's level and runs timed upgrades on the shared scheduler. StartUpgrade launches
 * UpgradeBehaviour, which sets the completion time, saves, registers with the builder manager and
 * waits on an inner WaitForUpgrade enumerator. When the wait ends, it either levels up through
 * PerformUpgrade or, if demolition set _upgradeCancelled, only releases the builder. OnSerialize
 * and OnDeserialize store the level and the pending completion time, and OnDeserialized then
 * resumes an unfinished upgrade with its progress bar. Level icon visibility is one static flag
 * shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Scheduling;
using UnityEngine;
using CIG.Translation;
using LanvoRix.Tracking;

namespace LanvoRix
{
    // This class is the base for all upgradable buildings
    public class UpgradableBuilding : Building
    {
        // Public variables     - Internal
        public const string UpgradedTimeKey = "upgradedTime";
        public const string LevelKey = "level";

        /// <summary>
        /// Awake copies this into _currentLevel, and a saved level replaces it on load.
        /// </summary>
        public int initialLevel;
        /// <summary>
        /// CanUpgrade compares against this, and a value of 0 also keeps the level icon from being
        /// shown.
        /// </summary>
        public int maximumLevel = 10;
        /// <summary>
        /// Passed to the builder manager when an upgrade starts tracking.
        /// </summary>
        public int upgradeCranes = 1;

        /// <summary>
        /// Completion time of the pending upgrade on the Timing clock. -1 means no time is
        /// recorded, which WaitForUpgrade and OnSerialize handle with fallbacks.
        /// </summary>
        protected double upgradedTime = -1;

        // Private variables    - Internal
        protected static bool _levelIconsHidden = true;

        private int _currentLevel;
        private IEnumerator _upgradeBehaviourRoutine;
        /// <summary>
        /// The inner wait. UpgradeTimeLeft, FinishUpgrade and demolition reach the running upgrade
        /// through this handle.
        /// </summary>
        private IEnumerator _upgradeEnumerator;
        /// <summary>
        /// Set on demolition so that UpgradeBehaviour skips the level-up once its wait ends.
        /// </summary>
        private bool _upgradeCancelled;
        /// <summary>
        /// Created lazily by SetProgressBar and destroyed by HideProgressBar.
        /// </summary>
        private OverlayProgress _upgradeProgressBar;

        // Variables    - Properties
        public static bool LevelIconsHidden { get { return _levelIconsHidden; } }
        public int CurrentLevel { get { return _currentLevel; } }

        public virtual int DisplayLevel { get { return CurrentLevel; } }
        public virtual bool CanUpgrade { get { return _currentLevel < maximumLevel; } }
        public bool IsUpgrading { get; private set; }

        public virtual int UpgradeTime 
        {
            get 
            {
                // constructionTime / 60 (integer division) with a floor of 5, scaled by 0.75 plus
                // 0.15 per level, truncated, then times 60. With constructionTime 600 the base is
                // 10: level 0 gives 7.5, truncated to 7, so 420; level 2 gives about 10.5,
                // truncated to 10, so 600.
                int time = Mathf.Max(5, constructionTime / 60);
                return 60 * (int)(time * (0.75f + 0.15f * CurrentLevel));
            } 
        }

        public double UpgradeTimeLeft
        {
            // Returns 0 whenever no wait enumerator is assigned.
            get { return _upgradeEnumerator != null ? Scheduler.TimeLeft(_upgradeEnumerator) : 0d; }
        }

        public virtual Currencies UpgradeCost { get { return base.initialPurchasePrice; } }

        // Events
        public event Action UpgradeStartedEvent;
        protected virtual void FireUpgradeStartedEvent()
        {
            if (UpgradeStartedEvent != null)
            {
                UpgradeStartedEvent();
            }
        }
        public event TimedBuildingEventHandler UpgradeCompletedEvent;
        protected virtual void FireUpgradeCompletedEvent(double upgradeCompletedTime)
        {
            if (UpgradeCompletedEvent != null)
            {
                UpgradeCompletedEvent(upgradeCompletedTime);
            }
        }

        // Initialization
        protected override void Awake()
        {
            base.Awake();

            _currentLevel = initialLevel;
            IsUpgrading = false;
        }

        // Destruction
        protected override void OnDestroy()
        {
            // Stops the scheduled routine so that it cannot advance this building after
            // destruction.
            this.StopUpgradeRoutine();

            base.OnDestroy();
        }

        // Serialization and Deserialization
        protected override void OnSerialize(Dictionary<string, object> values)
        {
            base.OnSerialize(values);

            values[LevelKey] = _currentLevel;

            // Removing the key while idle makes OnDeserialize restore IsUpgrading as false.
            if (!this.IsUpgrading)
            {
                if (values.ContainsKey(UpgradedTimeKey))
                {
                    values.Remove(UpgradedTimeKey);
                }

                return;
            }

            // Fallbacks apply in order: the recorded time, then the wait's current value, then an
            // estimate.
            if (upgradedTime >= 0)
            {
                values[UpgradedTimeKey] = upgradedTime;
                return;
            }

            if (_upgradeEnumerator != null)
            {
                Debug.LogWarning("upgradedTime shouldn't be less then 0");
                // The wait's current value is the completion time that WaitForUpgrade yields.
                values[UpgradedTimeKey] = (double)_upgradeEnumerator.Current;
                return;
            }

            // The estimate is now plus the full duration. If UpgradeTime is not positive, nothing
            // is stored.
            if (UpgradeTime > 0)
            {
                Debug.LogWarning("upgradedTime shouldn't be less then 0");
                values[UpgradedTimeKey] = Timing.time + UpgradeTime;
                return;
            }

            Debug.LogWarning("Cannot find what to store for 'upgradedTime'");
        }

        protected override void OnDeserialize(Dictionary<string, object> values)
        {
            base.OnDeserialize(values);

            if (values.ContainsKey(LevelKey))
                _currentLevel = (int)values[LevelKey];

            // The presence of a completion time alone marks the building as mid-upgrade.
            if (values.ContainsKey(UpgradedTimeKey))
            {
                upgradedTime = (double)values[UpgradedTimeKey];
                IsUpgrading = true;
            }
            else
            {
                upgradedTime = -1;
                IsUpgrading = false;
            }
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();

            UpdateLevelIcon(_currentLevel);

            if (IsUpgrading)
            {
                // Starts the routine before the resumed bar, so UpgradeTimeLeft can read the wait.
                // UpgradeBehaviour skips its setup because IsUpgrading is already true.
                StartUpgradeRoutine();
                SetProgressBar(true);
            }
        }

        public static void SetLevelIconsHidden(bool hidden, Grid grid)
        {
            // Returns early when the flag is unchanged. A null grid still updates the flag without
            // refreshing any icon.
            if (hidden == _levelIconsHidden)
                return;
            _levelIconsHidden = hidden;

            if (grid != null)
            {
                foreach (GridTile tile in grid.Tiles)
                {

                    // Tiles without this component are skipped.
                    UpgradableBuilding upgradableBuilding = tile.GetComponent<UpgradableBuilding>();
                    if (upgradableBuilding != null)
                    {
                        Debug.Log("岛屿:" + SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland +
                            ",当前建筑,name:" + upgradableBuilding.name + ",等级:" + upgradableBuilding.CurrentLevel
                            +",名称,LocalName："+upgradableBuilding.LocalName
                        );
                        upgradableBuilding.UpdateLevelIcon(upgradableBuilding.CurrentLevel);
                    }
                }
            }
        }

        public virtual bool StartUpgrade()
        {
            if (this.CanUpgrade == false)
            {
                Debug.LogWarning(string.Format("{0}: Cannot upgrade, since current level is {1} and maximum level is {2}",
                               name, _currentLevel, maximumLevel));
                return false;
            }

            SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(CIGEnums.Clip.UpgradeBuilding);

            // IsUpgrading and upgradedTime are set inside UpgradeBehaviour, not here.
            this.StartUpgradeRoutine();
            // false makes the bar span the full UpgradeTime from the current game time.
            this.SetProgressBar(false);
            return true;
        }

        public virtual void FinishUpgrade()
        {
            // Does nothing unless a wait is active.
            if (_upgradeEnumerator != null)
            {
                SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(CIGEnums.Clip.Speedup);
                // Marks completion as now and stops only the inner wait, leaving the
                // UpgradeBehaviour routine registered, unlike StopUpgradeRoutine.
                upgradedTime = Timing.time;
                StopUpgradeEnumerator();
                BroadcastMessage("OnSpeedupPurchased", SendMessageOptions.DontRequireReceiver);
            }
        }

        public virtual bool UpgradeImmediately()
        {
            if (this.CanUpgrade == false)
            {
                Debug.LogWarning(string.Format("{0}: Cannot upgrade, since current level is {1} and maximum level is {2}",
                               name, _currentLevel, maximumLevel));
                return false;
            }

            SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(CIGEnums.Clip.UpgradeBuilding);

            // Levels up synchronously, with no builder tracking start and no progress bar. The
            // completion broadcast passes upgradedTime as it stands.
            this.PerformUpgrade();
            return true;
        }

        public virtual ILocalizedString ReasonWhyCantUpgrade()
        {
            // null means an upgrade is allowed.
            if (CanUpgrade == true) return null;
            return Localization.Key("object_upgraded_to_maximum_level");
        }

        protected virtual void UpdateLevelIcon(int level)
        {
            // Hidden icons are removed in any state. When icons are shown, an existing icon stays
            // untouched during construction, and OnConstructionCompleted refreshes it afterwards.
            if (_levelIconsHidden)
            {
                _gridTileIconManager.RemoveIcon(CIGEnums.GridTileIconType.Level);
            }
            else if (maximumLevel != 0 && State != BuildingState.Constructing)
            {
                _gridTileIconManager.SetIcon<LevelGridTileIcon>(CIGEnums.GridTileIconType.Level).SetLevel(level);
            }
        }

        protected void PerformUpgrade()
        {
            ActivatableBuilding activatable = GetComponent<ActivatableBuilding>(); 
            // The first level-up of an activatable building at level 0 is tracked as an
            // activation, and every other one as an upgrade.
            if (this._currentLevel == 0 && activatable != null && activatable.activatable == true)
            {
                Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Activate, name));
            }
            else
            {
                Singleton<Trackers>.Instance.Track(new BuildingAction(BuildingAction.Actions.Upgrade, name));
            }
    
            ++_currentLevel;
            IsUpgrading = false;
            UpdateLevelIcon(_currentLevel);

            // BroadcastMessage also reaches this component's OnUpgradeCompleted, which fires
            // UpgradeCompletedEvent and hides the bar.
            BroadcastMessage("OnUpgradeCompleted", upgradedTime, SendMessageOptions.DontRequireReceiver);
            // Saves after the increment and after clearing IsUpgrading, so the stored level is the
            // new one and the completion key is dropped.
            serializing.Serialize();

            SingletonMonobehaviour<CIGBuilderManager>.Instance.FinishTracking(this);

            // Sends analytics events carrying the island, the building name and the new level.
            YcoolSDKManager.instance.PostEvent("建筑", "升级_岛屿_" + SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland  +"_名称_"+ Localization.Key(this.name).Translate()+"_等级_" + this._currentLevel);
            YcoolSDKManager.instance.TrackEvent("Building", "upgrade_island_" + SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland  +"_name_"+this.name+"_lvl_"+ this._currentLevel);
        }

        protected override void OnConstructionCompleted()
        {
            base.OnConstructionCompleted();

            UpdateLevelIcon(this._currentLevel);
        }

        protected override void OnDemolishStarted()
        {
            base.OnDemolishStarted();

            // UpgradeBehaviour reads this flag once the stopped wait returns, then clears
            // IsUpgrading and releases the builder.
            if (IsUpgrading)
            {
                this._upgradeCancelled = true;
                this.StopUpgradeEnumerator();
            }

            // The level icon is removed for the demolition whatever the hidden flag is.
            this._gridTileIconManager.RemoveIcon(CIGEnums.GridTileIconType.Level);
        }

        protected virtual void OnUpgradeStarted()
        {
            this.FireUpgradeStartedEvent();
        }

        protected virtual void OnUpgradeCompleted(double upgradedTime)
        {
            this.FireUpgradeCompletedEvent(upgradedTime);
            // The bar is removed after listeners run, together with the upgrade arrow icon.
            this.HideProgressBar();
        }

        protected virtual void OnUpgradeIconClicked(GameObject go)
        {
        }

        private void HideProgressBar()
        {
            // The upgrade arrow icon is removed only when a bar exists.
            if (_upgradeProgressBar != null)
            {
                Destroy(_upgradeProgressBar.gameObject);
                _gridTileIconManager.RemoveIcon(CIGEnums.GridTileIconType.UpgradeArrow);
            }
        }

        private void SetProgressBar(bool resume)
        {
            if (_upgradeProgressBar == null)
                _upgradeProgressBar = OverlayProgress.Create(gameObject);

            // When resuming, the end is now plus the scheduler's remaining time. A fresh bar ends
            // at game time plus the full duration.
            if (resume)
                _upgradeProgressBar.Initialize(Timing.time + UpgradeTimeLeft, UpgradeTime);
            else
                _upgradeProgressBar.Initialize(Timing.Instance.GameTime + UpgradeTime, UpgradeTime);
            _gridTileIconManager.SetIcon<GridTileIcon>(CIGEnums.GridTileIconType.UpgradeArrow);
        }

        private void StartUpgradeRoutine()
        {
            // Stops any previous routine so one building never runs two upgrade routines.
            StopUpgradeRoutine();

            SingletonMonobehaviour<Scheduler>.Instance.StartRoutine(
                _upgradeBehaviourRoutine = UpgradeBehaviour(), gameObject);
        }

        private void StopUpgradeRoutine()
        {
            // Skipped when the scheduler singleton is unavailable.
            if (SingletonMonobehaviour<Scheduler>.IsAvailable && _upgradeBehaviourRoutine != null)
            {
                SingletonMonobehaviour<Scheduler>.Instance.StopRoutine(_upgradeBehaviourRoutine);
                _upgradeBehaviourRoutine = null;
                // Clearing the wait as well makes UpgradeTimeLeft return 0.
                _upgradeEnumerator = null;
            }
        }

        private void StopUpgradeEnumerator()
        {
            if (_upgradeEnumerator != null)
            {
                SingletonMonobehaviour<Scheduler>.Instance.StopRoutine(_upgradeEnumerator);
                _upgradeEnumerator = null;
            }
        }

        // Coroutines
        private IEnumerator WaitForUpgrade()
        {
            // Guards a resume in which no completion time was recorded.
            if (upgradedTime < 0)
            {
                Debug.LogWarning("upgradedTime shouldn't be less then 0");
                upgradedTime = Timing.time + UpgradeTime;
            }

            // Yields the completion time to the scheduler.
            yield return upgradedTime;
        }

        private IEnumerator UpgradeBehaviour()
        {
            // A fresh start does the setup. A resumed upgrade only checks for a speedup.
            if (IsUpgrading == false)
            {
                IsUpgrading = true;

                upgradedTime = IXBERO.Scheduling.Timing.time + UpgradeTime;
                // Reaches this component's OnUpgradeStarted, which fires UpgradeStartedEvent.
                BroadcastMessage("OnUpgradeStarted", SendMessageOptions.DontRequireReceiver);

                // Saves after IsUpgrading and upgradedTime are set, so OnSerialize stores the
                // completion time.
                serializing.Serialize();

                SingletonMonobehaviour<CIGBuilderManager>.Instance.StartTracking(this, upgradedTime, upgradeCranes);
            }
            else if (SingletonMonobehaviour<CIGBuilderManager>.Instance.IsSpeedupped(this))
            {
                // A resumed upgrade that the builder manager marks as sped up completes
                // immediately.
                upgradedTime = IXBERO.Scheduling.Timing.time;
            }

            // Keeps the wait in _upgradeEnumerator while it runs.
            yield return _upgradeEnumerator = WaitForUpgrade();

            // Clears both handles before branching, so UpgradeTimeLeft returns 0 and
            // StopUpgradeRoutine has nothing to stop.
            _upgradeBehaviourRoutine = null;
            _upgradeEnumerator = null;

            // Cancelled upgrades release the builder without changing the level.
            if (_upgradeCancelled)
            {
                _upgradeCancelled = false;
                IsUpgrading       = false;

                SingletonMonobehaviour<CIGBuilderManager>.Instance.FinishTracking(this);
                yield break;
            }

            // Reached only when the wait finished without cancellation.
            PerformUpgrade();
        }
    }
}
