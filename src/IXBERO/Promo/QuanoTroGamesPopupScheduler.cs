using IXBERO.Core;
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace IXBERO.Promo {

    //Schedules periodic promo popup requests for QUANOTRO games.
    public sealed class QuanoTroGamesPopupScheduler : SingletonMonobehaviour<QuanoTroGamesPopupScheduler> {
        /// <summary>
        /// Raised whenever a popup is due. Subscribers must call DidShowPromo after showing it, or
        /// the routine raises this again every five seconds.
        /// </summary>
        public event Action ShowPromoPopup;

        private IEnumerator _promoRoutine;

        //if you change the value of this key, ALL the users will see a promo again
        //even if they already had one in the last couple of days.
        //So don't change this unless you really want to retrigger a promo
        private const string LastPromoPopupKey = "QuanoTroGames.LastPromoPopup2";

        //if you change this value to something smaller, all the users will see a new promo
        //as soon as you push this update. The same applies if you now make this value bigger!
        private readonly TimeSpan _daysBetweenPromoPopup = TimeSpan.FromDays(2);
        public TimeSpan DaysBetweenPromoPopup {
            get { return _daysBetweenPromoPopup; }
        }

        //called when the promo scheduler popup gets displayed
        public void DidShowPromo() {
            // The time is stored in UTC, so changing the device time zone does not shift the next
            // due time.
            LastPromoPopupDay = DateTime.UtcNow;
        }

        /// <summary>
        /// The promo routine is stopped whether or not this was the valid instance.
        /// </summary>
        protected override void OnDestroy() {
            if (_isValidNewInstance) {
                //only a valid instance may run the singleton teardown
                base.OnDestroy();
            }
            if (_promoRoutine != null) {
                StopCoroutine(_promoRoutine);
                _promoRoutine = null;
            }
        }

        protected override void Awake() {
            base.Awake();
            //if this is an invalid scheduler there is nothing else to do
            if (!_isValidNewInstance) {
                return;
            }

            // The routine is kept in a field so that OnDestroy can stop this same instance.
            StartCoroutine(_promoRoutine = InGameCrossSellingPromoRoutine());

            //since this "manager" is a singleton and needs to work during scene switches
            //we do want it to be a top level object
            //AND we want to move it a top level object to make it DontDestroyOnLoad
            if (transform.parent != null) {
                transform.parent = null;
            }
            DontDestroyOnLoad(gameObject);
        }
        
        private IEnumerator InGameCrossSellingPromoRoutine() {
            while (true) {
                //if the promo was already shown recently, wait until the next one is due
                if (TimeToNextPopup > 1) {
                    yield return new WaitForSeconds(TimeToNextPopup);
                }
                else {
                    if (ShowPromoPopup != null) {
                        ShowPromoPopup();
                    }
                }

                //avoid showing multiple promo popup in case the scheduled system misbehaves
                yield return new WaitForSeconds(5);
            }
        }

        private float TimeToNextPopup {
            get {
                // Example: the last popup was 36 h ago and the gap is 2 days, so this gives 12 h,
                // which is 43200 s. It turns negative once the popup is overdue.
                return (float)((LastPromoPopupDay + DaysBetweenPromoPopup) - DateTime.UtcNow).TotalSeconds;
            }
        }

        private DateTime LastPromoPopupDay {
            get {
                long dateConvertedToLong;
                // A missing or unparsable value is replaced by "now minus the gap" and saved. On a
                // first run the popup is therefore due at once.
                if (PlayerPrefs.HasKey(LastPromoPopupKey) && 
                    long.TryParse(PlayerPrefs.GetString(LastPromoPopupKey), out dateConvertedToLong)) {
                    return new DateTime(dateConvertedToLong, DateTimeKind.Utc);
                }
                //show now
                dateConvertedToLong = (DateTime.UtcNow - _daysBetweenPromoPopup).Ticks;
                PlayerPrefs.SetString(LastPromoPopupKey, dateConvertedToLong.ToString(CultureInfo.InvariantCulture));
                return new DateTime(dateConvertedToLong, DateTimeKind.Utc);
            }
            set {
                // The time is stored as a plain tick count so the getter's long.TryParse can read
                // it back.
                PlayerPrefs.SetString(LastPromoPopupKey, value.Ticks.ToString(CultureInfo.InvariantCulture));
            }
        }
    }
}
