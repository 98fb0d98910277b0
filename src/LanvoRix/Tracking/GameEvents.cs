using IXBERO;
using IXBERO.Core;
using System;
using System.Collections.Generic;
namespace LanvoRix.Tracking
{
    /// <summary>
    /// Click event that sends the total minutes played as its value.
    /// </summary>
    public class TimedClick : IGameEvent
    {
        public long TimePlayed { get; protected set; }
        public string Action { get; protected set; }
        public string Data { get; protected set; }
        public TimedClick(string action, string data)
        {
            // Reads the minutes played at construction, so the value is fixed when the event is
            // created, not when it is tracked.
            TimePlayed = ServiceLocator.Find<IGameInterface>().GetTotalMinutesPlayed();
            Action = action;
            Data = data;
        }

        public virtual ITrackingEvent Convert(ITrackingEvent type)
        {
            // Only Google events are produced; every other tracker gets null and sends nothing.
            if (type is GoogleEvent)
            {
                // The total minutes played is the event value.
                return new GoogleEvent("Click events", Action, Data, TimePlayed);
            }
            return null;
        }

        public virtual List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
    /// <summary>
    /// Screen view event for the given screen name.
    /// </summary>
    public class ScreenView : IGameEvent
    {
        public string ScreenName { get; protected set; }
        public ScreenView(string screenName)
        {
            ScreenName = screenName;
        }

        /// <summary>
        /// Not virtual, unlike TimedClick, so subclasses cannot change the conversion.
        /// </summary>
        public ITrackingEvent Convert(ITrackingEvent type)
        {
            if (type is GoogleView)
            {
                return new GoogleView(ScreenName);
            }
            return null;
        }

        public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
    /// <summary>
    /// First run event; it is not converted to any tracking event.
    /// </summary>
    public class FirstRun : IGameEvent
    {
        public FirstRun()
        {
        }

        /// <summary>
        /// Returns null for every tracker, so trackers send nothing for this event.
        /// </summary>
        public ITrackingEvent Convert(ITrackingEvent type)
        {
            return null;
        }

        public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
    /// <summary>
    /// Sends an event with the amount of gold spent as its value.
    /// </summary>
    public class MinGold : IGameEvent
    {
        public string Action { get; protected set; }
        public string Data { get; protected set; }
        public int Amount { get; protected set; }

        public MinGold(string action, int amount, string data) 
        {
            Action = action;
            Data = data;
            Amount = amount;
        }

        public ITrackingEvent Convert(ITrackingEvent type)
        {
            if (type is GoogleEvent)
            {
                // The gold amount becomes the event value, widened to long.
                return new GoogleEvent("Gold min", Action, Data, Amount);
            }
            return null;
        }
        public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
        {
            return null;
        }
    }
    /// <summary>
    /// Extension of timedclick for clicks on a sale notification.
    /// </summary>
    public class SaleNotificationClick : TimedClick
    {
        public CIGEnums.SaleTypes SaleType { get; protected set; }
        public SaleNotificationClick(CIGEnums.SaleTypes type) :
            base("Currency menu", "Sale notification (Private " + type.ToString() + ")")
        {
            SaleType = type;
        }
    }
}
