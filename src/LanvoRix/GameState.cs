using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// The player's persistent game values (the goal tree reads them by key). It counts the
    /// minutes played while the game scene runs.
    /// </summary>
    public class GameState : DailyAbstractState<GameState>
    {
        public const string TotalMinutesPlayedKey = "TotalMinutesPlayed";

        private float _secondsSinceLastMinute;

        public long TotalMinutesPlayed
        {
            get { return GetValue<long>(TotalMinutesPlayedKey, 0L); }
        }

        protected override void InitializeValues()
        {
            base.InitializeValues();

            if (GetValue(TotalMinutesPlayedKey, null) == null)
            {
                SetValue(TotalMinutesPlayedKey, 0L);
            }
        }

        protected virtual void Update()
        {
            _secondsSinceLastMinute += Time.unscaledDeltaTime;
            if (_secondsSinceLastMinute >= 60f)
            {
                _secondsSinceLastMinute -= 60f;
                SetValue(TotalMinutesPlayedKey, TotalMinutesPlayed + 1L);
            }
        }
    }
}
