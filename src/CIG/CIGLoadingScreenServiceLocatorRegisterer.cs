/*
 * Registers shared services when the scene starts: one Messenger, a rating request manager that
 * publishes through that same Messenger, and a Unity scheduler. Each RatingScreenEvent from the
 * rating flow is forwarded to the trackers as a screen view named by the event.
 */
using IXBERO.Core;
using LanvoRix;
using LanvoRix.Tracking;
using CIG;
using UnityEngine;

namespace CIG
{
    public class CIGLoadingScreenServiceLocatorRegisterer : MonoBehaviour
    {
        private void Start()
        {
            Messenger messenger = new Messenger();
            ServiceLocator.RegistorServiceObject(messenger);

            IRatingRequestManager ratingRequestManager = new CIGRatingRequestManager(
                this, Singleton<MultiplatformManager>.Instance.NativeBindings, messenger);
            ServiceLocator.RegistorServiceObject(ratingRequestManager);

            messenger.Subscribe<RatingRequestManager.RatingScreenEvent>((RatingRequestManager.RatingScreenEvent e) =>
            {
                Singleton<Trackers>.Instance.Track(new ScreenView(e.ScreenName));
            });

            // Registering only when absent leaves a scheduler that is already in the locator in
            // place.
            if (!ServiceLocator.WasRegistered<IXBERO.Scheduling.IScheduler>())
            {
                ServiceLocator.RegistorServiceObject<IXBERO.Scheduling.IScheduler>(new IXBERO.Scheduling.UnityScheduler());
            }
        }
    }
}
