using System.Collections.Generic;
using IXBERO.Storage;

namespace CIGMigrator {
    /// <summary>
    /// One step of save data migration. Migrate changes the stored dictionaries in place.
    /// </summary>
    public interface IMigrator {
        string MigrationReason { get; }

        void Migrate(Dictionary<StorageLifecycle, Storage> storages);
    }
}
