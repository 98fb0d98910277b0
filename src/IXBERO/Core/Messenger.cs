/*
 * Publish/subscribe hub keyed by an event's compile-time type. Subscribe wraps each typed callback
 * in an object delegate and combines it into the chain for typeof(T). Invoke runs that chain, and
 * Unsubscribe uses lookupTable to find the wrapper that was built for a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;



namespace IXBERO.Core
{
	public class Messenger
	{

		Dictionary<System.Type, Action<object>> events = new Dictionary<System.Type, Action<object>>();
		/// <summary>
		/// Maps each subscribed callback to its wrapper, because Delegate.Remove needs the wrapper
		/// instance, not the original callback.
		/// </summary>
		Dictionary<object, Action<object>> lookupTable = new Dictionary<object, Action<object>>();

		public void Subscribe<T>(System.Action<T> callback) where T:class
		{
			Action<object> action = delegate(object o){
				callback((T)o);
			};


			if(events.ContainsKey(typeof(T)))
				events[typeof(T)] = (Action<object>)System.Delegate.Combine(events[typeof(T)], action);
			else
				events.Add(typeof(T), action);

			// Each callback can be registered once: an equal delegate already in the table makes
			// Dictionary.Add throw ArgumentException.
			lookupTable.Add(callback, action);
		}

		public void Unsubscribe<T>(System.Action<T> callback) where T:class
		{
			if(events.ContainsKey(typeof(T)) && lookupTable.ContainsKey(callback))
			{
				events[typeof(T)] = (Action<object>)System.Delegate.Remove(events[typeof(T)], lookupTable[callback]);
				lookupTable.Remove(callback);
			}
		}

		public void Invoke<T>(T evt) where T:class
		{
			Action<object> invokeable;

			// The chain can be null after its last wrapper was removed. Only subscribers of
			// exactly typeof(T) run, not those of base types.
			if(events.TryGetValue(typeof(T), out invokeable) && invokeable != null)
			{
				invokeable(evt);
			}
		}
	}
}
