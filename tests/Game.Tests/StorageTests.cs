/*
 * Checks that the game's save store survives a restart unchanged and that old saves are converted
 * once. The first test writes values of several CLR types, plus an instance of a non-public nested
 * type, into the game-lifecycle root, saves, restarts and checks that each value comes back with
 * its exact type. The second test starts from a hand-made old save and checks the converted keys
 * after the first load. It then checks that a key re-added after conversion is still there after
 * the next restart, so the conversion does not run again.
 */
using System;
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Storage;
using Xunit;

namespace Game.Tests
{
    public class StorageTests
    {
        [Fact]
        public void ValuesKeepTheirExactTypesAcrossARestart()
        {
            // Leaderboards is non-public, so it is reached by reflection, and CreateInstance is
            // passed true so that a non-public constructor may be used.
            Type leaderboardsType = typeof(LeaderboardController).GetNestedType("Leaderboards", System.Reflection.BindingFlags.NonPublic);
            using (GameHost game = new GameHost())
            {
                Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
                // int and long are stored side by side so that a loader folding every whole number
                // into one type fails the IsType checks below.
                root["int"] = 3;
                root["long"] = 4L;
                root["double"] = 0.5;
                root["bool"] = true;
                root["string"] = "s";
                root["list"] = new List<object> { 1, "two" };
                root["dict"] = new Dictionary<string, object> { { "inner", 2L } };
                root["leaderboards"] = Activator.CreateInstance(leaderboardsType, true);
                // SaveAll must run before Restart; without it the restarted session would read
                // whatever was last written, not these values.
                Storage.SaveAll();
                game.Restart();

                // Root is fetched again because the dictionary held from before the restart
                // belongs to the old session.
                root = Storage.Get(StorageLifecycle.Game).Root;
                Assert.IsType<int>(root["int"]);
                Assert.IsType<long>(root["long"]);
                Assert.IsType<double>(root["double"]);
                Assert.IsType<bool>(root["bool"]);
                Assert.Equal("s", root["string"]);
                Assert.Equal(new List<object> { 1, "two" }, (List<object>)root["list"]);
                Assert.IsType<long>(((Dictionary<string, object>)root["dict"])["inner"]);
                Assert.IsType(leaderboardsType, root["leaderboards"]);
            }
        }

        [Fact]
        public void EachMigratorRunsOncePerSave()
        {
            const string tileKey = "GoneGreenlandsGrid_Tile(1,2)";
            // SeedOldSave is handed to GameHost so that the old-format records already exist when
            // the first load runs its conversions.
            using (GameHost game = new GameHost(SeedOldSave))
            {
                Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
                Dictionary<string, object> tile = (Dictionary<string, object>)root[tileKey];
                // The seeded profitTimestamp key is expected to have been renamed to profitTime.
                Assert.False(tile.ContainsKey("profitTimestamp"));
                Assert.True(tile.ContainsKey("profitTime"));
                Dictionary<string, object> stats = (Dictionary<string, object>)Storage.Get(StorageLifecycle.Game).GetDictionary("GameStats")["dictionary"];
                // The seeded GoldSpent_CashBuildings 120 and GoldSpent_CashExchange 30 are
                // expected to come out as a single GoldSpent_CashBuildings2 value of 90.
                Assert.Equal(90, stats["GoldSpent_CashBuildings2"]);

                // The old key is put back after conversion; if it survives the restart below, the
                // rename step did not run a second time on this save.
                tile["profitTimestamp"] = 1.0;
                Storage.SaveAll();
                game.Restart();

                tile = (Dictionary<string, object>)Storage.Get(StorageLifecycle.Game).Root[tileKey];
                Assert.True(tile.ContainsKey("profitTimestamp"));
            }
        }

        private static void SeedOldSave()
        {
            Dictionary<string, object> root = Storage.Get(StorageLifecycle.Game).Root;
            root["GoneGreenlandsGrid"] = new Dictionary<string, object> { { "1,2", 1 } };
            // Ticks times 1e-7 turns DateTime ticks into seconds, and the +50 puts the seeded
            // timestamp 50 seconds ahead of now.
            root["GoneGreenlandsGrid_Tile(1,2)"] = new Dictionary<string, object> { { "profitTimestamp", DateTime.UtcNow.Ticks * 1e-7 + 50 } };
            Storage.Get(StorageLifecycle.Game).GetDictionary("GameStats")["dictionary"] = new Dictionary<string, object> { { "GoldSpent_CashBuildings", 120 }, { "GoldSpent_CashExchange", 30 } };
        }
    }
}
