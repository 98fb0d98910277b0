/*
 * Routes events by their compile-time type. Subscribe wraps each typed callback as an object
 * callback stored per type, and Invoke runs every wrapper stored for typeof(T). A lookup table
 * maps each original delegate to its wrapper so that Unsubscribe can find it.
 */
using System;
using System.Collections.Generic;

public class EventDispatcher
{
	private Dictionary<Type, HashSet<Action<object>>> _events = new Dictionary<Type, HashSet<Action<object>>>();
	private Dictionary<object, Action<object>> _lookupTable = new Dictionary<object, Action<object>>();

	public void Subscribe <T> (Action<T> callback) where T : class
	{
		Action <object> genericCallback = o => { callback((T)o); };

		if(!_events.ContainsKey(typeof(T)))
		{
			_events[typeof(T)] = new HashSet<Action<object>>();
		}

		_events[typeof(T)].Add(genericCallback);
		// Dictionary.Add throws if the same delegate is subscribed twice.
		_lookupTable.Add(callback, genericCallback);
	}

	public void Unsubscribe <T> (Action <T> callback) where T : class
	{
		if (_events.ContainsKey(typeof(T)))
		{
			_events[typeof(T)].Remove(_lookupTable[callback]);
		}

		_lookupTable.Remove(callback);
	}

	public void Invoke<T>( T evt) where T : class
	{
		HashSet<Action <object>> callbacks; 

		if(_events.TryGetValue(typeof(T), out callbacks) && callbacks != null)
		{
			foreach(Action<object> callback in callbacks)
			{
				callback(evt);
			}
		}
	}
}
