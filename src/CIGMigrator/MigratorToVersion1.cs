/*
 * Rewrites each island tile's profit timestamp from wall-clock seconds to the game clock and
 * renames its key from profitTimestamp to profitTime. The game clock is rebuilt from the saved
 * Timing base time plus the real time elapsed since the saved start ticks.
 */
using System;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;

namespace CIGMigrator {

    public class MigratorToVersion1 : IMigrator {
        public string MigrationReason {
            get { return "CIGCommercialBuilding was storing profit times that used the `Timing.UtcNow` timescale. This should've been `Timing.now`, which supports scale (game speed) changes."; }
        }

        private const string TimingKey = "Timing";
        private const string BaseTimeKey = "BaseTime";
        private const string StartTicksKey = "StartTicks";

        private const string GridKey = "Grid";
        private const string OldProfitTimestampKey = "profitTimestamp";
        private const string NewProfitTimestampKey = "profitTime";


        /// <summary>
        /// Grids are read from keys formed as island name plus Grid, and tiles from keys formed as
        /// island name, Grid and _Tile(key).
        /// </summary>
        readonly string[] IslandKeys = new string[] { "GoneGreenlands", "BountyBreeze", "DesertShore", "JungleSlush", "RoughRocks", "LagoonAtoll" };

        public void Migrate(Dictionary<StorageLifecycle, Storage> storages) {
            var gameStorage = storages[StorageLifecycle.Game];

            var timingDict = gameStorage.GetDictionary(TimingKey);
            // With no saved timing, start defaults to now and base defaults to zero, so the game
            // clock reads zero.
            var startTicks = timingDict.GetLong(StartTicksKey, DateTime.UtcNow.Ticks);
            var baseTime = timingDict.GetLong(BaseTimeKey, 0);

            for (int i = 0, l = IslandKeys.Length; i < l; i++) {
                var islandKey = IslandKeys[i];

                object gridObject;
                if (!gameStorage.Root.TryGetValue(islandKey + GridKey, out gridObject) || !(gridObject is Dictionary<string, object>)) {
                    continue;
                }

                var gridDictionary = (Dictionary<string, object>)gridObject;
                foreach (var tileKey in gridDictionary.Keys) {
                    object tileObject;
                    if (!gameStorage.Root.TryGetValue(string.Format("{0}{1}_Tile({2})", islandKey, GridKey, tileKey), out tileObject) || !(tileObject is Dictionary<string, object>)) {
                        continue;
                    }

                    var tileDictionary = (Dictionary<string, object>)tileObject;
                    object oldProfitTimestampObject;
                    if (!tileDictionary.TryGetValue(OldProfitTimestampKey, out oldProfitTimestampObject) || !(oldProfitTimestampObject is double)) {
                        continue;
                    }

                    // Ticks times 1e-7 are seconds, so this is the offset from now. A stamp 30 s
                    // in the past gives -30; with base 0 and start 100 s ago the clock reads 100,
                    // and the new time is 70.
                    var oldProfitTimestamp = (double)oldProfitTimestampObject - (DateTime.UtcNow.Ticks * 1e-7);
                    var addToProfitTime = (baseTime + (DateTime.UtcNow.Ticks - startTicks)) * 1e-7;
                    tileDictionary[NewProfitTimestampKey] = oldProfitTimestamp + addToProfitTime;
                    // Removing the old key makes a repeated run skip this tile.
                    tileDictionary.Remove(OldProfitTimestampKey);
                }
            }
        }
    }
}
