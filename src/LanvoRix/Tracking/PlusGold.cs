/*
 * Tracking event for gold gained, holding an action, an amount and extra data. Convert makes a
 * GoogleEvent with category "Gold plus" only when asked for a GoogleEvent and returns null
 * otherwise. ConvertToMany always returns null.
 */
using System;
using System.Collections.Generic;

namespace LanvoRix.Tracking
{
	public class PlusGold : IGameEvent
	{
		public PlusGold(string action, int amount, string data)
		{
			Action = action;
			Data = data;
			Amount = amount;
		}

		public string Action { get; protected set; }

		public string Data { get; protected set; }

		public int Amount { get; protected set; }

		public ITrackingEvent Convert(ITrackingEvent type)
		{
			if (type is GoogleEvent)
			{
				return new GoogleEvent("Gold plus", Action, Data, Amount);
			}
			return null;
		}
		
		public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
		{
			return null;
		}
	}
}
