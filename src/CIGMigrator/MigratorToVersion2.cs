/*
 * Moves the stat for gold spent on cash buildings to a new key and subtracts the gold spent on
 * cash exchange from it, working inside the stats dictionary of game storage.
 */
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;

namespace CIGMigrator {
    public class MigratorToVersion2 : IMigrator {

        public string MigrationReason {
            get { return "Gold spent on cash exchange was accidentally also added to the gold spent on cash buildings"; }
        }

        private const string GameStatsKey = "GameStats";
        private const string DictionaryKey = "dictionary";
        private const string GoldSpent_CashExchangeKey = "GoldSpent_CashExchange";
        private const string OldGoldSpent_CashBuildingsKey = "GoldSpent_CashBuildings";
        private const string NewGoldSpent_CashBuildingKey = "GoldSpent_CashBuildings2";

        public void Migrate(Dictionary<StorageLifecycle, Storage> storages) {
            var gameStorage = storages[StorageLifecycle.Game];

            var gameStatsDictionary = gameStorage.GetDictionary(GameStatsKey);

            object dictionaryObject;

            // Nothing to migrate without a stats dictionary
            if (!gameStatsDictionary.TryGetValue(DictionaryKey, out dictionaryObject) || !(dictionaryObject is Dictionary<string, object>)) {
                return;
            }

            var dict = (Dictionary<string, object>)dictionaryObject;

            // Already migrated if the new key is present
            if (dict.ContainsKey(NewGoldSpent_CashBuildingKey)) {
                return;
            }

            // Missing counters read as zero. Buildings 500 and exchange 200 store 300, and an
            // exchange larger than buildings gives a negative value.
            var goldSpentOnBuildings = dict.GetInt(OldGoldSpent_CashBuildingsKey, 0);
            var goldSpentOnCashExchange = dict.GetInt(GoldSpent_CashExchangeKey, 0);

            // Store the corrected value under the new key and remove the old key
            dict[NewGoldSpent_CashBuildingKey] = goldSpentOnBuildings - goldSpentOnCashExchange;
            dict.Remove(OldGoldSpent_CashBuildingsKey);
        }
    }
}
