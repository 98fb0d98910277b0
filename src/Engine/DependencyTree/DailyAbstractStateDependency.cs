/*
 * Marks a dependency-tree node as achieved when a state value's change since the start of the day
 * meets the configured "eq", "min" or "max" bound. Subclasses supply the state object through
 * GetState. OnStart and OnReset read the current and start-of-day values for the "key" property
 * and pass them to CheckValue. OnStart then subscribes to the state's ValueChangedEvent, so each
 * later change to that key runs CheckValue again, and OnDestroy removes the subscription.
 * CheckValue stores the daily difference as progress, while TitleArguments and
 * ProgressMaximumValue turn the same bounds into display values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CIG.Translation;
using LanvoRix;
using UnityEngine;

namespace Engine.DependencyTree
{
    public abstract class DailyAbstractStateDependency<T> : Dependency where T : DailyAbstractState<T>
    {
        public const string StateKeyPropertyName = "key";
        public const string StateSubKeyPropertyName = "sub-key";
        public const string MinValuePropertyName = "min";
        public const string MaxValuePropertyName = "max";
        public const string EqualsValuePropertyName = "eq";

        /// <summary>
        /// This is 1e-28, the smallest step a decimal can hold; doubled, it is the tolerance for
        /// "eq" in the plain decimal branch of CheckValue.
        /// </summary>
        private const decimal decimalEpsilon = 0.0000000000000000000000000001m;
        /// <summary>
        /// Marker meaning "no eq given" in the decimal branch of CheckValue; it is compared by
        /// value, not parsed from any property.
        /// </summary>
        private static readonly decimal decimalNaN = new decimal(-263192576, 899463356, 669260594, false, 0);

        /// <summary>
        /// Prevents subscribing twice, or unsubscribing when no subscription was made.
        /// </summary>
        private bool _listening;
        /// <summary>
        /// The last daily difference computed by CheckValue, cut to an int; it keeps its old value
        /// when a check throws.
        /// </summary>
        private int _progress;

        public DailyAbstractStateDependency(string identifier, Dictionary<string, object> persistentState, Dictionary<string, string> properties, DependencyTree.Communicator communicator)
            : base(identifier, persistentState, properties, communicator)
        {
            this._listening = false;
            // The node stays unachieved until OnStart or OnReset has checked real values.
            this.SetInternallyAchieved(false);
        }

        /// <summary>
        /// May return null when the state object is not available; each caller handles that case.
        /// </summary>
        protected abstract T GetState();

        public override void OnStart()
        {
            base.OnStart();

            T state = this.GetState();
            // Without a state the node is marked unachieved, and BeginListening then skips
            // subscribing as well.
            if (state != null)
            {
                string key = this.GetProperty(StateKeyPropertyName);
                object startOfDayValue = state.GetStartOfDayValue(key);
                object value = state.GetValue(key, null);
                this.CheckValue(startOfDayValue, value);
            }
            else
            {
                this.SetInternallyAchieved(false);
            }

            // Subscribes after the first check, so the handler only sees later changes.
            this.BeginListening();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            this.EndListening();
        }

        protected override void OnReset()
        {
            base.OnReset();

            // Re-checks against the current values but does not subscribe; the subscription made
            // in OnStart stays in place.
            T state = this.GetState();
            if (state != null)
            {
                string key = this.GetProperty(StateKeyPropertyName);
                object startOfDayValue = state.GetStartOfDayValue(key);
                object value = state.GetValue(key, null);
                this.CheckValue(startOfDayValue, value);
            }
            else
            {
                this.SetInternallyAchieved(false);
            }
        }

        /// <summary>
        /// Appends the formatted min, max and eq bounds, in that order, after the base arguments.
        /// Which formatting is used depends on the runtime type of the current value, or of the
        /// start-of-day value when the current value is null. For other types, such as float or
        /// double, no bounds are added.
        /// </summary>
        public override ILocalizedString[] TitleArguments
        {
            get
            {
                ILocalizedString[] baseArguments = base.TitleArguments;
                string min = this.GetProperty(MinValuePropertyName);
                string max = this.GetProperty(MaxValuePropertyName);
                string eq = this.GetProperty(EqualsValuePropertyName);
                ILocalizedString minString = Localization.EmptyLocalizedString;
                ILocalizedString maxString = Localization.EmptyLocalizedString;
                ILocalizedString eqString = Localization.EmptyLocalizedString;

                T state = this.GetState();
                if (state != null)
                {
                    object value = state.GetValue(this.GetProperty(StateKeyPropertyName), null);
                    if (value == null)
                    {
                        value = state.GetStartOfDayValue(this.GetProperty(StateKeyPropertyName));
                    }

                    if (value is Currencies)
                    {
                        // Currencies values are reduced to the decimal for the sub-key, so the
                        // decimal branch below formats them; without a sub-key nothing matches and
                        // no bounds are added.
                        string subKey = this.GetProperty(StateSubKeyPropertyName);
                        if (subKey.Length > 0)
                        {
                            value = ((Currencies)value).GetValue(subKey);
                        }
                    }

                    if (value is int)
                    {
                        // Bounds are divided by the inherited ValueModifier and floored, e.g. min
                        // "7" with a ValueModifier of 2 shows as 3. A bound that fails to parse
                        // throws to the caller, because nothing here catches it.
                        minString = (min.Length > 0) ? Localization.Integer(this.getScaledInt(min)) : Localization.EmptyLocalizedString;
                        maxString = (max.Length > 0) ? Localization.Integer(this.getScaledInt(max)) : Localization.EmptyLocalizedString;
                        eqString = (eq.Length > 0) ? Localization.Integer(this.getScaledInt(eq)) : Localization.EmptyLocalizedString;
                    }
                    else if (value is long)
                    {
                        minString = (min.Length > 0) ? Localization.Integer(this.getScaledLong(min)) : Localization.EmptyLocalizedString;
                        maxString = (max.Length > 0) ? Localization.Integer(this.getScaledLong(max)) : Localization.EmptyLocalizedString;
                        eqString = (eq.Length > 0) ? Localization.Integer(this.getScaledLong(eq)) : Localization.EmptyLocalizedString;
                    }
                    else if (value is decimal)
                    {
                        // Decimal bounds are shown as parsed, with no ValueModifier scaling.
                        minString = (min.Length > 0) ? Localization.Integer(decimal.Parse(min, CultureInfo.InvariantCulture)) : Localization.EmptyLocalizedString;
                        maxString = (max.Length > 0) ? Localization.Integer(decimal.Parse(max, CultureInfo.InvariantCulture)) : Localization.EmptyLocalizedString;
                        eqString = (eq.Length > 0) ? Localization.Integer(decimal.Parse(eq, CultureInfo.InvariantCulture)) : Localization.EmptyLocalizedString;
                    }
                }

                // Unset bounds are skipped rather than left as placeholders, so later arguments
                // move up; e.g. with only "max" set, it sits right after the base arguments.
                List<ILocalizedString> arguments = new List<ILocalizedString>(baseArguments);
                if (!Localization.IsNullOrEmpty(minString))
                {
                    arguments.Add(minString);
                }
                if (!Localization.IsNullOrEmpty(maxString))
                {
                    arguments.Add(maxString);
                }
                if (!Localization.IsNullOrEmpty(eqString))
                {
                    arguments.Add(eqString);
                }

                return arguments.ToArray();
            }
        }

        public override int ProgressValue
        {
            get
            {
                return this._progress;
            }
        }

        /// <summary>
        /// Picks the target shown as the progress maximum: "eq" first, then "min", then "max", e.g.
        /// min "5" and max "10" give 5. Any bound that is not a valid int, such as "1.5", makes the
        /// whole result 0, as does having no bounds at all.
        /// </summary>
        public override int ProgressMaximumValue
        {
            get
            {
                string minString = this.GetProperty(MinValuePropertyName);
                string maxString = this.GetProperty(MaxValuePropertyName);
                string eqString = this.GetProperty(EqualsValuePropertyName);
                int min;
                int max;
                int eq;

                try
                {
                    min = (minString.Length > 0) ? int.Parse(minString, CultureInfo.InvariantCulture) : int.MinValue;
                    max = (maxString.Length > 0) ? int.Parse(maxString, CultureInfo.InvariantCulture) : int.MaxValue;
                    eq = (eqString.Length > 0) ? int.Parse(eqString, CultureInfo.InvariantCulture) : int.MaxValue;
                }
                catch
                {
                    return 0;
                }

                // An "eq" of exactly int.MaxValue is treated the same as no "eq", because that
                // value is used as the unset marker.
                if (eq != int.MaxValue)
                {
                    return eq;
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

        private int getInt(string intValue)
        {
            return int.Parse(intValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Example: "10" with a ValueModifier of 4 gives floor(2.5) = 2.
        /// </summary>
        private int getScaledInt(string intValue)
        {
            return Mathf.FloorToInt(this.getInt(intValue) / ValueModifier);
        }

        private long getLong(string longValue)
        {
            return long.Parse(longValue, CultureInfo.InvariantCulture);
        }

        private long getScaledLong(string longValue)
        {
            // The cast to long drops any fraction the division leaves, with no flooring step.
            return (long)(this.getLong(longValue) / ValueModifier);
        }

        /// <summary>
        /// Picks a branch by the runtime type of newValue. It subtracts startOfDayValue cast to
        /// that same type, tests the result against the bounds, and stores it as progress. If the
        /// start-of-day value has a different type, the cast throws and the catch below keeps the
        /// previous achieved state. A null newValue counts as not achieved and leaves the progress
        /// unchanged.
        /// </summary>
        private void CheckValue(object startOfDayValue, object newValue)
        {
            bool achieved;
            string minString = this.GetProperty(MinValuePropertyName);
            string maxString = this.GetProperty(MaxValuePropertyName);
            string eqString = this.GetProperty(EqualsValuePropertyName);

            try
            {
                if (newValue == null)
                {
                    achieved = false;
                }
                else if (newValue is int)
                {
                    int value = (int)newValue;
                    if (startOfDayValue != null)
                    {
                        value -= (int)startOfDayValue;
                    }

                    // MinValue and MaxValue stand in for missing bounds, so a missing min or max
                    // never limits the range.
                    int min = (minString.Length > 0) ? int.Parse(minString, CultureInfo.InvariantCulture) : int.MinValue;
                    int max = (maxString.Length > 0) ? int.Parse(maxString, CultureInfo.InvariantCulture) : int.MaxValue;
                    int eq = (eqString.Length > 0) ? int.Parse(eqString, CultureInfo.InvariantCulture) : int.MaxValue;
                    // When "eq" is set it replaces the range check, e.g. start 100, now 130, eq
                    // "30" gives achieved; with only min "20", 30 >= 20 is achieved too, and
                    // progress becomes 30 either way.
                    if (eq != int.MaxValue)
                    {
                        achieved = (value == eq);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    this._progress = value;
                }
                else if (newValue is long)
                {
                    long value = (long)newValue;
                    if (startOfDayValue != null)
                    {
                        value -= (long)startOfDayValue;
                    }

                    long min = (minString.Length > 0) ? long.Parse(minString, CultureInfo.InvariantCulture) : long.MinValue;
                    long max = (maxString.Length > 0) ? long.Parse(maxString, CultureInfo.InvariantCulture) : long.MaxValue;
                    long eq = (eqString.Length > 0) ? long.Parse(eqString, CultureInfo.InvariantCulture) : long.MaxValue;
                    if (eq != long.MaxValue)
                    {
                        achieved = (value == eq);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    // The casts to int only drop the fraction for values within the int range.
                    this._progress = (int)value;
                }
                else if (newValue is float)
                {
                    float value = (float)newValue;
                    if (startOfDayValue != null)
                    {
                        value -= (float)startOfDayValue;
                    }

                    float min = (minString.Length > 0) ? float.Parse(minString, CultureInfo.InvariantCulture) : float.MinValue;
                    float max = (maxString.Length > 0) ? float.Parse(maxString, CultureInfo.InvariantCulture) : float.MaxValue;
                    // Float and double use NaN as the marker for no "eq", because any parsed
                    // number differs from NaN under IsNaN.
                    float eq = (eqString.Length > 0) ? float.Parse(eqString, CultureInfo.InvariantCulture) : float.NaN;
                    if (!float.IsNaN(eq))
                    {
                        // Mathf.Approximately allows for float rounding, so e.g. 0.1f + 0.2f still
                        // matches an eq of "0.3".
                        achieved = Mathf.Approximately(value, eq);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    this._progress = (int)value;
                }
                else if (newValue is double)
                {
                    double value = (double)newValue;
                    if (startOfDayValue != null)
                    {
                        value -= (double)startOfDayValue;
                    }

                    double min = (minString.Length > 0) ? double.Parse(minString, CultureInfo.InvariantCulture) : double.MinValue;
                    double max = (maxString.Length > 0) ? double.Parse(maxString, CultureInfo.InvariantCulture) : double.MaxValue;
                    double eq = (eqString.Length > 0) ? double.Parse(eqString, CultureInfo.InvariantCulture) : double.NaN;
                    if (!double.IsNaN(eq))
                    {
                        // double.Epsilon is the smallest positive double, so outside values next
                        // to zero this passes only on an exact match.
                        achieved = (Math.Abs(value - eq) <= double.Epsilon * 2);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    this._progress = (int)value;
                }
                else if (newValue is decimal)
                {
                    decimal value = (decimal)newValue;
                    if (startOfDayValue != null)
                    {
                        value -= (decimal)startOfDayValue;
                    }

                    decimal min = (minString.Length > 0) ? decimal.Parse(minString, CultureInfo.InvariantCulture) : decimal.MinValue;
                    decimal max = (maxString.Length > 0) ? decimal.Parse(maxString, CultureInfo.InvariantCulture) : decimal.MaxValue;
                    decimal eq = (eqString.Length > 0) ? decimal.Parse(eqString, CultureInfo.InvariantCulture) : decimalNaN;
                    if (eq != decimalNaN)
                    {
                        // The tolerance is 2e-28, which covers only the last decimal digit.
                        achieved = (Math.Abs(value - eq) <= decimalEpsilon * 2);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    this._progress = (int)value;
                }
                else if (newValue is Currencies)
                {
                    // A Currencies value cannot be compared without a sub-key; the exception is
                    // caught below and logged.
                    string subKey = this.GetProperty(StateSubKeyPropertyName);
                    if (subKey.Length == 0)
                    {
                        throw new InvalidOperationException("GameState property " + this.GetProperty(StateKeyPropertyName) + " is of type Currencies, but property 'sub-key' is missing.");
                    }

                    decimal value = ((Currencies)newValue).GetValue(subKey);
                    if (startOfDayValue != null)
                    {
                        // The start-of-day amount is read with the same sub-key, so only that one
                        // currency's daily change counts.
                        value -= ((Currencies)startOfDayValue).GetValue(subKey);
                    }

                    decimal min = (minString.Length > 0) ? decimal.Parse(minString, CultureInfo.InvariantCulture) : decimal.MinValue;
                    decimal max = (maxString.Length > 0) ? decimal.Parse(maxString, CultureInfo.InvariantCulture) : decimal.MaxValue;
                    // Unlike the plain decimal branch, this branch uses decimal.MaxValue as the
                    // "no eq" marker and requires an exact match.
                    decimal eq = (eqString.Length > 0) ? decimal.Parse(eqString, CultureInfo.InvariantCulture) : decimal.MaxValue;
                    if (eq != decimal.MaxValue)
                    {
                        achieved = (value == eq);
                    }
                    else
                    {
                        achieved = (value >= min && value <= max);
                    }

                    this._progress = (int)value;
                }
                else
                {
                    throw new InvalidOperationException("GameState property " + this.GetProperty(StateKeyPropertyName) + " is of an unsupported type: " + newValue.GetType().ToString());
                }

                // Reached only when no exception occurred; any failure above leaves the achieved
                // state as it was.
                this.SetInternallyAchieved(achieved);
            }
            catch (Exception ex)
            {
                // Catches parse errors, failed casts and the type errors thrown above, so a bad
                // configuration logs a warning and does not break the tree.
                UnityEngine.Debug.LogWarning("Unable to check GameStateDependency " + this.Identifier + ": " + ex.ToString());
            }

            // Runs even after a failure, reporting the last good progress value.
            this.FireProgressValueChangedEvent(this._progress);
        }

        /// <summary>
        /// Only OnStart calls this. If the state is missing at that moment, no later change is seen
        /// until OnStart runs again.
        /// </summary>
        private void BeginListening()
        {
            if (!this._listening)
            {
                T state = this.GetState();
                if (state != null)
                {
                    state.ValueChangedEvent += this.StateValueChanged;
                    this._listening = true;
                }
            }
        }

        private void EndListening()
        {
            // The flag is cleared even when the state is gone, since then there is nothing left to
            // unsubscribe from.
            if (this._listening)
            {
                T state = this.GetState();
                if (state != null)
                {
                    state.ValueChangedEvent -= this.StateValueChanged;
                }
                this._listening = false;
            }
        }

        private void StateValueChanged(string key, object oldValue, object newValue)
        {
            // Changes to other keys are ignored.
            if (key == this.GetProperty(StateKeyPropertyName))
            {
                T state = this.GetState();
                // Uses the new value carried by the event, but reads the start-of-day value fresh
                // from the state.
                this.CheckValue(state.GetStartOfDayValue(key), newValue);
            }
        }
    }
}
