using System;
using System.Collections.Generic;
using IXBERO.Storage;
using UnityEngine;

namespace CIGMigrator {
    /// <summary>
    /// Brings stored data up to the current version. The version is kept in the Forever store, so
    /// a new game (which empties only the Game store) does not run the migrations again.
    /// </summary>
    public static class Migrator {
        private const StorageLifecycle VersionLifecycle = StorageLifecycle.Forever;
        private const string VersionKey = "MigratorDataVersion";

        /// <summary>
        /// The step at index i brings the data from version i to version i + 1.
        /// </summary>
        private static readonly IMigrator[] Migrators = new IMigrator[] {
            new MigratorToVersion1(),
            new MigratorToVersion2()
        };

        /// <summary>
        /// Runs every step the stored data has not had yet, in order, records the new version after
        /// each step, and saves once if anything ran. A missing version counts as 0.
        /// </summary>
        public static void Migrate() {
            var storages = new Dictionary<StorageLifecycle, Storage>();
            foreach (StorageLifecycle lifecycle in Enum.GetValues(typeof(StorageLifecycle))) {
                storages[lifecycle] = Storage.Get(lifecycle);
            }

            Dictionary<string, object> versionRoot = storages[VersionLifecycle].Root;
            object storedVersion;
            int version = versionRoot.TryGetValue(VersionKey, out storedVersion) && storedVersion is int ? (int)storedVersion : 0;

            if (version >= Migrators.Length) {
                return;
            }

            for (int i = version; i < Migrators.Length; i++) {
                Debug.Log(string.Format("Migrating stored data to version {0}: {1}", i + 1, Migrators[i].MigrationReason));
                Migrators[i].Migrate(storages);
                versionRoot[VersionKey] = i + 1;
            }

            Storage.SaveAll();
        }
    }
}
