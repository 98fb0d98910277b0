using System;
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A run of leaderboard rows: up to Size records, the first of which has place FirstRank
    /// (counted from 0); each record's Rank is its place. Kept in the leaderboard cache, so it is
    /// storable.
    /// </summary>
    public class Leaderboard : IStorable
    {
        private const string SizeKey = "size";
        private const string FirstRankKey = "firstRank";
        private const string RecordsKey = "records";

        public Leaderboard() : this(0, 0, new List<LeaderboardEntry>())
        {
        }

        public Leaderboard(int size, int firstRank, List<LeaderboardEntry> records)
        {
            Size = size;
            FirstRank = firstRank;
            Records = records;
            Renumber();
        }

        public int Size { get; private set; }
        public int FirstRank { get; private set; }
        public List<LeaderboardEntry> Records { get; private set; }

        /// <summary>
        /// Sorts the records (best first, by the comparison) and numbers them again.
        /// </summary>
        public Leaderboard ReOrder(Comparison<LeaderboardEntry> sort)
        {
            // A stable sort, so rows with equal scores keep the server's order.
            var ordered = new List<LeaderboardEntry>(Records);
            var positions = new Dictionary<LeaderboardEntry, int>();
            for (int i = 0; i < ordered.Count; i++)
            {
                positions[ordered[i]] = i;
            }
            ordered.Sort((a, b) =>
            {
                int result = sort(a, b);
                return result != 0 ? result : positions[a].CompareTo(positions[b]);
            });
            Records = ordered;
            Renumber();
            return this;
        }

        /// <summary>
        /// Puts the install's current scores on the board: its row is updated, or added when the
        /// scores earn a place on it (the board has room, or they beat its last row, which then
        /// drops off).
        /// </summary>
        public void UpdateRecord(string installUuid, string name, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore, Comparison<LeaderboardEntry> sort)
        {
            LeaderboardEntry entry = Find(installUuid);
            if (entry == null)
            {
                entry = new LeaderboardEntry(installUuid, name, primaryScore, secondaryScore, tertiaryScore, quaternaryScore, 0, false);
                bool hasRoom = Records.Count < Size;
                bool beatsLast = Records.Count > 0 && sort(entry, Records[Records.Count - 1]) < 0;
                if (!hasRoom && !beatsLast)
                {
                    return;
                }
                if (Records.Count == 0)
                {
                    // An empty board has no known first place; the install alone heads it.
                    FirstRank = 0;
                }
                Records.Add(entry);
            }
            else
            {
                entry.Username = name;
                entry.PrimaryScore = primaryScore;
                entry.SecondaryScore = secondaryScore;
                entry.TertiaryScore = tertiaryScore;
                entry.QuaternaryScore = quaternaryScore;
            }

            ReOrder(sort);
            if (Size > 0 && Records.Count > Size)
            {
                Records.RemoveRange(Size, Records.Count - Size);
            }
        }

        /// <summary>
        /// Keeps only the install's row and up to the given number of rows above and below it.
        /// </summary>
        public void ShrinkBoardAround(string installUuid, int around, Comparison<LeaderboardEntry> sort)
        {
            ReOrder(sort);
            LeaderboardEntry entry = Find(installUuid);
            if (entry == null)
            {
                return;
            }

            int index = Records.IndexOf(entry);
            int first = Math.Max(0, index - around);
            int last = Math.Min(Records.Count - 1, index + around);
            FirstRank += first;
            Records = Records.GetRange(first, last - first + 1);
            Size = Records.Count;
            Renumber();
        }

        public void FromStorage(IDictionary<string, object> dict)
        {
            Size = dict.GetInt(SizeKey, 0);
            FirstRank = dict.GetInt(FirstRankKey, 0);
            Records = new List<LeaderboardEntry>();
            var records = dict.Get(RecordsKey, null) as List<object>;
            if (records != null)
            {
                foreach (object record in records)
                {
                    var entry = record as LeaderboardEntry;
                    if (entry != null)
                    {
                        Records.Add(entry);
                    }
                }
            }
            Renumber();
        }

        public IDictionary<string, object> ToStorage()
        {
            return new Dictionary<string, object>
            {
                { SizeKey, Size },
                { FirstRankKey, FirstRank },
                { RecordsKey, new List<object>(Records) }
            };
        }

        private LeaderboardEntry Find(string installUuid)
        {
            return Records.Find(r => r.Sagid == installUuid);
        }

        private void Renumber()
        {
            for (int i = 0; i < Records.Count; i++)
            {
                Records[i].SetRank(FirstRank + i);
            }
        }
    }
}
