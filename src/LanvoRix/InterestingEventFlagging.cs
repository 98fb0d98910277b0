using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Scheduling;
using IXBERO.Core;

namespace LanvoRix
{
    ///Inherit from this, give it a Messenger and Scheduler reference
    ///in its constructor, and it'll take care of evaluating flags on 
    ///its own. Based on its TimeoutInfo, which you declare when you
    ///override HandleFlagAdd, it will leverage the timing structures
    ///available in the IXBERO.Scheduling.Timing class to track time.

    ///Call FlagRaised(), providing an enum type logic flag to check if
    ///a flag has been raised, or FlagsRaised() to get the number of
    ///flags raised. You can also use DelayedNotice() at any point in your
    ///implementation to indicate to the system that there is a delay
    ///before an event should be sent to the rating request system.
    public abstract class InterestingEventFlagging<T> where T : struct, IConvertible
    {
        /// <summary>
        /// Null when built with the parameterless constructor, so timers and delayed notices need
        /// the other constructor.
        /// </summary>
        private Scheduler _scheduler;
        private IRatingRequestManager _rrm;

        /// <summary>
        /// Only flags with an entry here get a timeout; subclasses fill it, typically inside
        /// HandleFlagAdd.
        /// </summary>
        protected Dictionary<T, TimeOutInfo> _timeOutInfo;
        private Dictionary<T, int> _flags;
        private IEnumerator _delayedNoticeCoroutine;

        protected enum TimeOutStyle
        {
            FullReset,
            Decrement
        }

        //Lets you define stuff to do when a flag is added.
        protected abstract void HandleFlagAdd(T eventType);

        /// <summary>
        /// Subscribes to the messenger here, so every trigger event of type T raised afterwards is
        /// counted by this instance.
        /// </summary>
        public InterestingEventFlagging(Messenger messenger, Scheduler scheduler, IRatingRequestManager ratingRequestManager)
        {
            messenger.Subscribe<InterestingRatingTriggerEvent<T>>(HandleInterestingRatingTriggerEvent);

            _scheduler = scheduler;
            _rrm = ratingRequestManager;

            _timeOutInfo = new Dictionary<T, TimeOutInfo>();
            _flags = new Dictionary<T, int>();
        }

        /// <summary>
        /// Leaves the dictionaries null; any flag handling on an instance built this way throws.
        /// </summary>
        public InterestingEventFlagging()
        {
        }

        private void HandleInterestingRatingTriggerEvent(InterestingRatingTriggerEvent<T> e)
        {
            T et = e.EventType;
            // The count is raised before HandleFlagAdd, so the override already sees the new flag
            // in FlagsRaised.
            AddFlag(et);
            HandleFlagAdd(et);

            // Checked after HandleFlagAdd, so a timeout registered there applies to this very
            // event.
            if (_timeOutInfo.ContainsKey(et))
            {
                StartTimer(et);
            }
        }

        private void AddFlag(T et)
        {
            if (_flags.ContainsKey(et))
            {
                _flags[et]++;
            }
            else
            {
                _flags.Add(et, 1);
            }
        }

        private void StartTimer(T et)
        {
            if (!_timeOutInfo.ContainsKey(et))
            {
                Debug.LogWarning("Can not start time since there is no timeoutinfo for the " + et + "event.");
                return;
            }

            // Each event starts its own timer, so three quick events give three independent
            // timeouts.
            _scheduler.StartRoutine(TimerCoroutine(et, _timeOutInfo[et]));
        }

        private IEnumerator TimerCoroutine(T et, TimeOutInfo toi)
        {
            // Yields an absolute target time, not a duration: the current Timing.time plus the
            // timeout in seconds.
            yield return Timing.time + toi.TimeOutDuration;

            // Decrement undoes one event per timer; FullReset clears every count for the flag when
            // any one timer ends. If the count is already zero, it stays zero.
            if(toi.TimeOutStyle == TimeOutStyle.Decrement && (FlagsRaised(et) > 0))
            {
                _flags[et] = _flags[et] - 1;
            }
            else
            {
                _flags[et] = 0;
            }
        }

        protected bool FlagRaised(T flag)
        {
            return FlagsRaised(flag) > 0;
        }

        protected int FlagsRaised(T flag)
        {
            return (!_flags.ContainsKey(flag)) ? 0 : _flags[flag];
        }

        /// <summary>
        /// Call this function to delay the notice given to the rating request manager.
        /// Calling it again while a notice is pending restarts the delay.
        /// </summary>
        protected void DelayedNotice(double delay)
        {
            // Stopping the pending routine makes a repeat call restart the delay instead of
            // sending two notices.
            if(_delayedNoticeCoroutine != null)
            {
                _scheduler.StopRoutine(_delayedNoticeCoroutine);
            }
            _delayedNoticeCoroutine = DelayedNoticeCoroutine(delay);
            _scheduler.StartRoutine(_delayedNoticeCoroutine);
        }

        private IEnumerator DelayedNoticeCoroutine(double delay)
        {
            yield return Timing.time + delay;
            _rrm.NotifyInterestingEvent();
            // Cleared only after notifying, so a call made later starts fresh without stopping a
            // finished routine.
            _delayedNoticeCoroutine = null;
        }

        protected class TimeOutInfo
        {
            public TimeOutInfo(int timeOutDuration, TimeOutStyle timeOutStyle)
            {
                TimeOutDuration = timeOutDuration;
                TimeOutStyle = timeOutStyle;
            }

            public int TimeOutDuration { get; private set; }
            public TimeOutStyle TimeOutStyle { get; private set; }
        }
    }
}
