/*
 * Runs the save-data migration before anything else, registers a Unity scheduler unless one
 * already exists, applies the stored language and keeps the screen awake.
 */
using UnityEngine;
using IXBERO.Scheduling;
using IXBERO.Core;

public class CIGFirst : MonoBehaviour
{
    void Awake()
    {
        CIGMigrator.Migrator.Migrate ();

        if (!ServiceLocator.WasRegistered<IScheduler> ())
        {
            ServiceLocator.RegistorServiceObject<IScheduler> (new UnityScheduler ());
        }
        CIGSettings.Instance.SwitchLanguage (CIGSettings.Instance.CultureIdentifier);
        // Keeps the screen on.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
