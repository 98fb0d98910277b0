/*
 * Tracks one value of a state object, picked by the "key" property, and counts as achieved when
 * that value meets the configured "min"/"max" range or the "eq" value. OnStart reads and checks
 * the current value, then subscribes to the state's change event, so every later change to that
 * key runs CheckValue again. OnReset checks the value again without touching the subscription, and
 * OnDestroy unsubscribes. CheckValue updates the achieved flag and the progress number.
 * ProgressMaximumValue and TitleArguments derive their figures from the same bound properties.
 * Subclasses supply the state object through GetState, which may return null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using CIG.Translation;
using CIG;

using LanvoRix;


using System.Globalization;


namespace Engine.DependencyTree
{
	public abstract class AbstractStateDependency<T> : Dependency where T : AbstractState<T>
	{
		/// <summary>
		/// Keys passed to GetProperty. Throughout the class an empty property string is treated as
		/// not set.
		/// </summary>
		public const string StateKeyPropertyName	= "key";
		public const string StateSubKeyPropertyName	= "sub-key";
		public const string MinValuePropertyName	= "min";
		public const string MaxValuePropertyName	= "max";
		public const string EqualsValuePropertyName	= "eq";
		
		
		/// <summary>
		/// Marker for an unset "eq" in the decimal and Currencies branches. An explicit "eq" equal
		/// to this value is also treated as unset.
		/// </summary>
		private static readonly decimal decimalNaN = new decimal(-263192576, 899463356, 669260594, false, 0);
		
		/// <summary>
		/// Scale 28 with mantissa 1 is 1e-28, the smallest positive decimal step. The decimal
		/// branch uses it as the tolerance for "eq".
		/// </summary>
		private static readonly decimal decimalEpsilon = new decimal(1, 0, 0, false, 28);
		
		
		/// <summary>
		/// True only while StateValueChanged is attached to the state's event. It stops a second
		/// subscription.
		/// </summary>
		private bool _listening;
		/// <summary>
		/// Last value read, cut to an int. A failed check leaves it unchanged.
		/// </summary>
		private int _progress;
		

		/// <summary>
		/// Returns the state object to watch, or null. Every caller checks for null before using
		/// it.
		/// </summary>
		protected abstract T GetState();


		/// <summary>
		/// Starts as not achieved, so nothing is achieved before OnStart has read the state.
		/// </summary>
		public AbstractStateDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
			: base(identifier, persistentState, properties, communicator)
		{
			_listening = false;

			SetInternallyAchieved(false);
		}


		/// <summary>
		/// The check runs before subscribing, so the current value counts even when no change event
		/// ever fires.
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			T state = GetState();

			if (state != null)
			{
				object value = state.GetValue(GetProperty(StateKeyPropertyName), null);
				CheckValue(value);
			}
			else
			{
				SetInternallyAchieved(false);
			}

			BeginListening();
		}
		
		public override void OnDestroy()
		{
			base.OnDestroy();

			EndListening();
		}
		
		/// <summary>
		/// Evaluates the value again after a reset. It leaves the event subscription as it was.
		/// </summary>
		protected override void OnReset()
		{
			base.OnReset();

			T state = GetState();

			if (state != null)
			{
				object value = state.GetValue(GetProperty(StateKeyPropertyName), null);
				CheckValue(value);
			}
			else
			{
				SetInternallyAchieved(false);
			}
		}
		
		
		/// <summary>
		/// Appends the scaled bounds after the base arguments, in the order min, max, eq, skipping
		/// any that are unset. Only int and long state values produce extra arguments. For example,
		/// with min "1000" and a ValueModifier of 10, an int state adds 100.
		/// </summary>
		public override ILocalizedString[] TitleArguments
		{
			get
			{
				ILocalizedString[] titleArguments = base.TitleArguments;
				
				string minValue = GetProperty(MinValuePropertyName);
				string maxValue = GetProperty(MaxValuePropertyName);
				string equalsValue = GetProperty(EqualsValuePropertyName);
				
				ILocalizedString minString = Localization.EmptyLocalizedString;
				ILocalizedString maxString = Localization.EmptyLocalizedString;
				ILocalizedString equalsString = Localization.EmptyLocalizedString;
				
				T state = GetState();
				if (state != null)
				{
					object value = state.GetValue(GetProperty(StateKeyPropertyName), null);
				
					if (value is int)
					{
						minString = minValue.Length > 0 ? Localization.Integer(getScaledInt(minValue)) : Localization.EmptyLocalizedString;
						maxString = maxValue.Length > 0 ? Localization.Integer(getScaledInt(maxValue)) : Localization.EmptyLocalizedString;
						equalsString = equalsValue.Length > 0 ? Localization.Integer(getScaledInt(equalsValue)) : Localization.EmptyLocalizedString;
					}
					else if (value is long)
					{
						minString = minValue.Length > 0 ? Localization.Integer(getScaledLong(minValue)) : Localization.EmptyLocalizedString;
						maxString = maxValue.Length > 0 ? Localization.Integer(getScaledLong(maxValue)) : Localization.EmptyLocalizedString;
						equalsString = equalsValue.Length > 0 ? Localization.Integer(getScaledLong(equalsValue)) : Localization.EmptyLocalizedString;
					}
				}

				List<ILocalizedString> newArgs = new List<ILocalizedString>(titleArguments);
				
				if (!Localization.IsNullOrEmpty(minString)) newArgs.Add(minString);
				if (!Localization.IsNullOrEmpty(maxString)) newArgs.Add(maxString);
				if (!Localization.IsNullOrEmpty(equalsString)) newArgs.Add(equalsString);
					
				return newArgs.ToArray();
			}
		}
		
		public override int ProgressValue
		{
			get
			{
				return _progress;
			}
		}
		
		/// <summary>
		/// Picks "eq" first, then "min", then "max", else 0. For example, min 5 with max 20 gives
		/// 5. Bounds are always parsed as int, whatever the state type, and a parse failure returns
		/// 0.
		/// </summary>
		public override int ProgressMaximumValue
		{
			get
			{
				string minValue = GetProperty(MinValuePropertyName);
				string maxValue = GetProperty(MaxValuePropertyName);
				string equalsValue = GetProperty(EqualsValuePropertyName);

				int min;
				int max;
				int equals;

				try
				{
					min = minValue.Length > 0 ? getInt(minValue) : int.MinValue;
					// int.MaxValue stands for "not set". An explicit value equal to it is
					// treated as absent.
					max = maxValue.Length > 0 ? getInt(maxValue) : int.MaxValue;
					equals = equalsValue.Length > 0 ? getInt(equalsValue) : int.MaxValue;
				}
				catch
				{
					return 0;
				}
				
				if (equals != int.MaxValue)
				{
					return equals;
				}

				if (min != int.MinValue)
				{
					return min;
				}

				if (max != int.MaxValue)
				{
					return max;
				}

				return 0;
			}
		}
		
		
		/// <summary>
		/// The invariant culture makes "1000" or "1.5" parse the same on every device locale.
		/// </summary>
		private int getInt(string intValue)
		{
			return int.Parse(intValue, CultureInfo.InvariantCulture);
		}
		
		/// <summary>
		/// Divides the parsed bound by ValueModifier and floors it for display.
		/// </summary>
		private int getScaledInt(string intValue)
		{
			return Mathf.FloorToInt(getInt(intValue) / ValueModifier);
		}
		
		private long getLong(string longValue)
		{
			return long.Parse(longValue, CultureInfo.InvariantCulture);
		}
		
		private long getScaledLong(string longValue)
		{
			return (long) (getLong(longValue) / ValueModifier);
		}
		
		private float getFloat(string floatValue)
		{
			return float.Parse(floatValue, CultureInfo.InvariantCulture);
		}

		private double getDouble(string doubleValue)
		{
			return double.Parse(doubleValue, CultureInfo.InvariantCulture);
		}

		private decimal getDecimal(string decimalValue)
		{
			return decimal.Parse(decimalValue, CultureInfo.InvariantCulture);
		}
		
		

		/// <summary>
		/// Branches on the runtime type of the value. A set "eq" overrides "min" and "max". An
		/// unset "min" or "max" falls back to the type's extreme, so the range is open on that
		/// side. For example, with min "10" unset max and value 12, the result is achieved and
		/// progress becomes 12. Any exception is logged and leaves the achieved flag unchanged.
		/// </summary>
		private void CheckValue(object newValue)
		{
			bool isAchieved;
			
			string minValue = GetProperty(MinValuePropertyName);
			string maxValue = GetProperty(MaxValuePropertyName);
			string equalsValue = GetProperty(EqualsValuePropertyName);
				
			try
			{
				// No value means not achieved. Progress keeps its last number.
				if (newValue == null)
				{
					isAchieved = false;
				}
				else if (newValue is int)
				{
					int min = minValue.Length > 0 ? getInt(minValue) : int.MinValue;
					int max = maxValue.Length > 0 ? getInt(maxValue) : int.MaxValue;
					int equals = equalsValue.Length > 0 ? getInt(equalsValue) : int.MaxValue;

					if (equals != int.MaxValue)
					{
						isAchieved = (int) newValue == equals;
					}
					else
					{
						// Both bounds are inclusive, so a value of exactly 10 with min 10 is
						// achieved.
						isAchieved = ((int) newValue >= min && (int) newValue <= max);
					}

					_progress = (int) newValue;
				}
				else if (newValue is long)
				{
					long min = minValue.Length > 0 ? getLong(minValue) : long.MinValue;
					long max = maxValue.Length > 0 ? getLong(maxValue) : long.MaxValue;
					long equals = equalsValue.Length > 0 ? getLong(equalsValue) : long.MaxValue;
					
					if (equals != long.MaxValue)
					{
						isAchieved = (long) newValue == equals;
					}
					else
					{
						isAchieved = ((long) newValue >= min && (long) newValue <= max);
					}

					_progress = (int) (long) newValue;
				}
				else if (newValue is float)
				{
					float min = minValue.Length > 0 ? getFloat(minValue) : float.MinValue;
					float max = maxValue.Length > 0 ? getFloat(maxValue) : float.MaxValue;
					float equals = equalsValue.Length > 0 ? getFloat(equalsValue) : float.NaN;
					
					// Mathf.Approximately allows a small relative tolerance instead of exact float
					// equality.
					if (!float.IsNaN(equals))
					{
						isAchieved = Mathf.Approximately((float) newValue, equals);
					}
					else
					{
						isAchieved = ((float) newValue >= min && (float) newValue <= max);
					}

					_progress = (int) (float) newValue;
				}
				else if (newValue is double)
				{
					double min = minValue.Length > 0 ? getDouble(minValue) : double.MinValue;
					double max = maxValue.Length > 0 ? getDouble(maxValue) : double.MaxValue;
					double equals = equalsValue.Length > 0 ? getDouble(equalsValue) : double.NaN;
					
					if (!double.IsNaN(equals)) 
					{
						// A double matches "eq" only when within Single.Epsilon of it.
						isAchieved = Math.Abs((double) newValue - equals) <= Single.Epsilon; 
					}
					else
					{
						isAchieved = ((double) newValue >= min && (double) newValue <= max); 
					}

					_progress = (int) (double) newValue;
				}
				else if (newValue is decimal)
				{
					decimal min = minValue.Length > 0 ? getDecimal(minValue) : decimal.MinValue;
					decimal max = maxValue.Length > 0 ? getDecimal(maxValue) : decimal.MaxValue;
					decimal equals = equalsValue.Length > 0 ? getDecimal(equalsValue) : decimalNaN;
					
					if (equals != decimalNaN)
					{
						isAchieved = Math.Abs((decimal) newValue - equals) <= decimalEpsilon;
					}
					else
					{
						isAchieved = ((decimal) newValue >= min && (decimal) newValue <= max);
					}

					_progress = (int) (decimal) newValue;
				}
				else if (newValue is bool)
				{
					// Only "eq" applies to booleans. An empty "eq" makes bool.Parse throw, which
					// the catch below logs. Progress is 1 for true and 0 for false.
					bool equals = bool.Parse(equalsValue);
					isAchieved = ((bool) newValue == equals);
					_progress = !(bool) newValue ? 0 : 1;
				}
				else if (newValue is Currencies)
				{
					// A Currencies value holds several amounts. "sub-key" chooses which one is
					// compared.
					string subKey = GetProperty(StateSubKeyPropertyName); 
					if (subKey.Length == 0)
					{
						throw new InvalidOperationException("GameState property " + GetProperty(StateKeyPropertyName) + " is of type Currencies, but property 'sub-key' is missing.");
					}

					decimal stateValue = ((Currencies) newValue).GetValue(subKey);
					
					decimal min = minValue.Length > 0 ? getDecimal(minValue) : decimal.MinValue;
					decimal max = maxValue.Length > 0 ? getDecimal(maxValue) : decimal.MaxValue;
					decimal equals = equalsValue.Length > 0 ? getDecimal(equalsValue) : decimalNaN;
					
					if (equals != decimalNaN)
					{
						// Unlike the decimal branch, this compares exactly, with no tolerance.
						isAchieved = stateValue == equals;
					}
					else
					{
						isAchieved = (stateValue >= min && stateValue <= max);
					}

					_progress = (int) stateValue;
				}
				else
				{
					// Thrown here so the catch below logs it. The achieved flag stays as it was.
					throw new InvalidOperationException("GameState property " + GetProperty(StateKeyPropertyName) + " is of an unsupported type: " + newValue.GetType());
				}
			
				// Reached only when no branch threw.
				SetInternallyAchieved(isAchieved);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("Unable to check GameStateDependency " + Identifier + ": " + ex);
			}

			// Fires even after a failed check, reporting the previous progress.
			FireProgressValueChangedEvent(_progress);
		}

		/// <summary>
		/// If GetState returns null, nothing is subscribed and _listening stays false.
		/// </summary>
		private void BeginListening()
		{
			if (!_listening)
			{
				T state = GetState();

				if (state != null)
				{
					state.ValueChangedEvent += StateValueChanged;
					_listening = true;
				}
			}
		}
		
		/// <summary>
		/// The flag is cleared even when the state is null and the handler could not be removed.
		/// </summary>
		private void EndListening()
		{
			if (_listening)
			{
				T state = GetState();
				
				if (state != null)
				{
					state.ValueChangedEvent -= StateValueChanged;
				}
				
				_listening = false;
			}
		}
		
		/// <summary>
		/// Changes to other keys are ignored. A Currencies change under the watched key is checked
		/// again whatever sub-key changed.
		/// </summary>
		private void StateValueChanged(string key, object oldValue, object newValue)
		{
			if (key == GetProperty(StateKeyPropertyName))
			{
				CheckValue(newValue);
			}
		}
	}
}
