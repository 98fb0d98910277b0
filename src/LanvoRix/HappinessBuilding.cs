/*
 * Tracks the happiness a building provides over its life. It is zero after construction for
 * activatable buildings and baseHappinessValue otherwise, each upgrade adds an amount, it is
 * zeroed during demolition and restored if demolition is cancelled. The current value, and the
 * value saved at demolish start, are serialized; on load they are reset to zero for buildings that
 * are not activated.
 */
using System.Collections.Generic;
using System;
using CIG;
using System.Linq;

namespace LanvoRix
{
    public class HappinessBuilding : ActivatableBuilding
    {
		public int baseHappinessValue = 0;

        private int _currentHappiness = 0;
        private int _happinessWhenDemolishStarted = 0;

        public virtual int Happiness
        {
            get
            {
                return _currentHappiness;
            }

            protected set
            {
                _currentHappiness = value;
            }
        }

        public  virtual int UpgradeHappiness(int toLevel)
        {
            // With no levels there is nothing to add, and this check also avoids dividing by zero.
            if (maximumLevel == 0)
            {
                return 0;
            }
            else
            {
				var diff = Math.Max(0, toLevel - CurrentLevel);
				// The target is the base plus toLevel/maximumLevel of the base, minus what is
				// already held, with integer division truncating. Example: base 10, maximum 5,
				// toLevel 2, Happiness 12 gives 10 + 20/5 − 12 = 2.
				var happinessToAdd = baseHappinessValue + toLevel * baseHappinessValue / maximumLevel - Happiness;

				// The result is held to at least one point per level above CurrentLevel, in the
				// sign of baseHappinessValue. When toLevel is not above CurrentLevel, that minimum
				// is zero.
				if(baseHappinessValue < 0) {
					return Math.Min(-diff, happinessToAdd);
				} else {
					return Math.Max(diff, happinessToAdd);
				}
            }
        }

        protected override void OnConstructionCompleted()
        {
            base.OnConstructionCompleted();

            Happiness = activatable == false ? baseHappinessValue : 0;
        }

        protected override void OnDemolishStarted()
        {
            base.OnDemolishStarted();
            // Saved so that OnDemolishCancelled can restore it.
            _happinessWhenDemolishStarted = Happiness;
            Happiness = 0;
        }

        protected override void OnDemolishCancelled()
        {
            base.OnDemolishCancelled();
            Happiness = _happinessWhenDemolishStarted;
            _happinessWhenDemolishStarted = 0;
        }

        protected override void OnUpgradeCompleted(double upgradedTime)
        {
            base.OnUpgradeCompleted(upgradedTime);

            Happiness += UpgradeHappiness(CurrentLevel);
        }

        protected override void OnSerialize(System.Collections.Generic.Dictionary<string, object> values)
        {
            base.OnSerialize(values);

			values["happiness"] = _currentHappiness;
			// Only written when nonzero; on load a missing key leaves the field at zero.
			if (_happinessWhenDemolishStarted != 0)
			{
				values["happinessWhenDemolishStarted"] = _happinessWhenDemolishStarted;
			}
        }

        protected override void OnDeserialize(System.Collections.Generic.Dictionary<string, object> values)
        {
            base.OnDeserialize(values);

            // A building that is not activated always loads with zero happiness, whatever was
            // stored.
            if(Activated) {
                if (values.ContainsKey("happiness"))
                    _currentHappiness = (int)values["happiness"];

                if (values.ContainsKey("happinessWhenDemolishStarted"))
                    _happinessWhenDemolishStarted = (int)values["happinessWhenDemolishStarted"];
            } else {
                _currentHappiness = 0;
                _happinessWhenDemolishStarted = 0;
            }
        }
    }
}
