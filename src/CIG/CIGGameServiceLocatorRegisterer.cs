/*
 * Registers the scheduler and a rating-trigger flagging service with the service locator on Start;
 * that service then reacts to game events by scheduling a delayed rating notice. The registerer
 * looks up the messenger and the rating request manager, so both must already be registered. It
 * skips everything when the flagging service already exists, so a second Start does not create a
 * second instance. Each flag's timeout comes from SetTimeOutInfo, which the constructor calls.
 */
using UnityEngine;
using LanvoRix;
using IXBERO.Core;
using IXBERO.Scheduling;
using CIG;

namespace CIG
{
    public class CIGGameServiceLocatorRegisterer : MonoBehaviour
    {
        void Start ()
        {
            if (!ServiceLocator.WasRegistered<CIGInterestingEventFlagging> ()) {
                var messenger = ServiceLocator.Find<Messenger> ();
                var ratingRequestManager = ServiceLocator.Find<IRatingRequestManager> ();
                var scheduler = Scheduler.Instance;
                ServiceLocator.RegistorServiceObject<Scheduler> (scheduler);
                ServiceLocator.RegistorServiceObject<CIGInterestingEventFlagging> (new CIGInterestingEventFlagging (messenger, scheduler, ratingRequestManager));
            }
        }
    }
}

public class CIGInterestingEventFlagging : LanvoRix.InterestingEventFlagging<CIGInterestingRatingTriggerEventType>
{
    private const double LevelUpNotifyDelaySeconds = 10;
    private const double NewIslandNotifyDelaySeconds = 20;
    private const double FoundTreasureDelaySeconds = 10;
    private const double AchievementsClaimedDelaySeconds = 10;
    private const double SomethingBuildDelaySeconds = 10;

    public CIGInterestingEventFlagging(IXBERO.Core.Messenger messenger, IXBERO.Scheduling.Scheduler scheduler, IRatingRequestManager ratingRequestManager) : base(messenger, scheduler, ratingRequestManager)
    {
        // Set the times until flag(s) are old enough to reset, or for flags that don't do to reset, the amount of time before they should decrement
        SetTimeOutInfo ();
    }

    override protected void HandleFlagAdd(CIGInterestingRatingTriggerEventType eventType)
    {
        switch(eventType)
        {
            case CIGInterestingRatingTriggerEventType.SpendCurrencies:
                // Spending counts only while a purchase flag is still raised, and it reuses the
                // level-up delay.
                if (FlagRaised(CIGInterestingRatingTriggerEventType.IAPPurchase))
                {
                    DelayedNotice(LevelUpNotifyDelaySeconds);
                }
                break;
            case CIGInterestingRatingTriggerEventType.LevelUp:
                DelayedNotice(LevelUpNotifyDelaySeconds);
                break;
            case CIGInterestingRatingTriggerEventType.OpenNewIsland:
                DelayedNotice(NewIslandNotifyDelaySeconds);
                break;
            case CIGInterestingRatingTriggerEventType.FoundTreasure:
                DelayedNotice(FoundTreasureDelaySeconds);
                break;
            case CIGInterestingRatingTriggerEventType.ClaimedAchievementAward:
                // Fires exactly when the third claim is counted; a fourth or later claim while the
                // flag stays raised adds no further notice.
                if (FlagsRaised(eventType) == 3)
                {
                    DelayedNotice(AchievementsClaimedDelaySeconds);
                }
                break;
        }
    }

    /// <summary>
    /// Sets, per event type, how long a raised flag stays raised before it resets or decrements.
    /// These timeouts decide which combinations of recent events can lead to a rating request.
    /// </summary> 
    protected void SetTimeOutInfo()
    {
        // Purchases and new islands use Decrement, so their count drops after the timeout instead
        // of clearing; the 10 on achievement claims limits the window in which three claims must
        // fall to trigger a notice.
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.SpendCurrencies, new TimeOutInfo (0, TimeOutStyle.FullReset));
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.ClaimedAchievementAward, new TimeOutInfo (10, TimeOutStyle.FullReset));
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.FoundTreasure, new TimeOutInfo (0, TimeOutStyle.FullReset));
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.IAPPurchase, new TimeOutInfo (30, TimeOutStyle.Decrement));
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.LevelUp, new TimeOutInfo (30, TimeOutStyle.FullReset));
        _timeOutInfo.Add (CIGInterestingRatingTriggerEventType.OpenNewIsland, new TimeOutInfo (20, TimeOutStyle.Decrement));
    }
}
