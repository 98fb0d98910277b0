/*
 * Forwards a game event to the Adjust SDK: it takes the event's single conversion and its list
 * conversion to AdjustEvent, and sends each resulting event either as a plain keyed event or as
 * revenue.
 */
using IXBERO;
using IXBERO.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace LanvoRix.Tracking
{
    public sealed class AdjustTracker : Singleton<AdjustTracker>, ITracker
    {
        public AdjustTracker() 
        {
            
        }

        public void Track(IGameEvent gameEvent)
        {
            if (gameEvent.Convert(new AdjustEvent()) != null)
            {
                SendEvent((AdjustEvent)gameEvent.Convert(new AdjustEvent()));
            }
            if (gameEvent.ConvertToMany(new AdjustEvent()) != null)
            {
                List<ITrackingEvent> eventsList = gameEvent.ConvertToMany(new AdjustEvent());
                foreach (ITrackingEvent e in eventsList)
                {
                    SendEvent((AdjustEvent)e);
                }
            }
        } 

        private void SendEvent(AdjustEvent e)
        {
            // A negative price marks a plain event sent with its key and parameters; zero or more
            // goes out as revenue, e.g. price 1.99 gives 1.99 * 100 * 0.7 = 139.3.
            if (e.Price < 0.0m)
            {
                Adjust.trackEvent(e.EventKey, e.Parameters);
            }
            else
            {
                Adjust.trackRevenue(Convert.ToDouble(e.Price * 100 * 0.7M), null, null);
            }
        }
    }
}
