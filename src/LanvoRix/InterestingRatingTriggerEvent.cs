/*
 * Immutable event holding one struct value, such as an enum, set in the constructor.
 */
using System;

namespace LanvoRix
{
	public class InterestingRatingTriggerEvent<T> where T : struct, IConvertible
	{
		public InterestingRatingTriggerEvent(T eventType)
		{
			EventType = eventType;
		}

		public T EventType { get; private set; }
	}
}
