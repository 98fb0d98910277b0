/*
 * Wraps one tracking event and hands it to trackers that ask for a compatible event type. The
 * event is built either from an Adjust token plus the user's id and key, or from a conversion id
 * and label. AdjustEvent carries an event key, parameters and a price.
 */
using System.Collections.Generic;
using IXBERO.Core.Utilities;

namespace LanvoRix.Tracking
{
	public class EdwinServerEvent : IGameEvent
	{
		protected ITrackingEvent _event;
		
		public EdwinServerEvent (long userId, string userKey, string eventToken)
		{
			Dictionary<string, string> parms = new Dictionary<string, string>();
			// A user id of 42 is sent as "id:42".
			parms["userId"] = string.Format("id:{0}", userId);
			parms["userKey"] = userKey;

			_event = new AdjustEvent(eventToken, parms);
		}
		
		public EdwinServerEvent (string adwordsId, string adwordsLabel)
		{
			_event = new GoogleConversion(adwordsId, adwordsLabel, "1.0", true);
		}
		
		#region IGameEvent implementation
		
		/// <summary>
		/// Returns the wrapped event only when the requested instance's type is the wrapped event's
		/// type or a base of it. Otherwise, or when either is null, it returns null, so trackers of
		/// other kinds get nothing.
		/// </summary>
		public ITrackingEvent Convert (ITrackingEvent type)
		{
			if (_event != null && type != null && type.GetType().GetCompatibleTypeInfo().IsAssignableFrom(_event.GetType().GetCompatibleTypeInfo()))
			{
				return _event;
			}
			return null;
		}
		
		public List<ITrackingEvent> ConvertToMany (ITrackingEvent type)
		{
			// Always returns null; this event has no multi-event form.
			return null;
		}
		
		#endregion
	}
}




namespace LanvoRix.Tracking
{	
	using System.Collections.Generic;
	
	/// <summary>
	/// Adjust tracking event.
	/// </summary>
	public class AdjustEvent : ITrackingEvent
	{
		public AdjustEvent()
		{
		}

		/// <summary>
		/// Chains to the price constructor with a negative price, which marks a plain event.
		/// </summary>
		public AdjustEvent(string eventKey, Dictionary<string, string> parameters) : this(-1M)
		{
			EventKey = eventKey;
			Parameters = parameters;
		}

		/// <summary>
		/// With this constructor the event key and parameters stay null.
		/// </summary>
		public AdjustEvent(decimal price)
		{
		    Price = price;
		}

		public string EventKey { get; protected set; }

		public Dictionary<string, string> Parameters { get; protected set; }

		public decimal Price { get; protected set; }
	}
}
