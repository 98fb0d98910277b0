/*
 * Reads three tab-separated text assets from Resources and turns each data line into a row object.
 * Islands, Buildings and Roads each call Rows, then read fields by fixed column position through
 * small parsers. Int reads numbers, and Split reads lists, with ';' between entries and ',' inside
 * one. A field that is empty or "-" counts as none in the columns that allow it. Bad input throws:
 * a missing asset, column or number, or an unknown enum name. Currency fields are the exception
 * and fall back to a new Currencies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanvoRix;
using UnityEngine;

namespace Scenes.Prefabs
{
    /// <summary>
    /// The island data of src/Data, one row a line, tab-separated, '#' lines being comments:
    /// islands.txt (with Islands/&lt;Island&gt;.txt, the cell types), buildings.txt and roads.txt.
    /// </summary>
    public static class IslandCatalogue
    {
        /// <summary>
        /// Resource paths without extension, passed to Resources.Load by Rows.
        /// </summary>
        public const string IslandsPath = "islands";
        public const string BuildingsPath = "buildings";
        public const string RoadsPath = "roads";

        public class IslandRow
        {
            public Island Island;
            /// <summary>The Resources path of the cell types, e.g. "Islands/GoneGreenlands".</summary>
            public string GridPath;
            public int SizeU;
            public int SizeV;
            public int BlockSize;
            public int BlockPrice;
            public int ChestGold;
            public List<GridIndex> UnlockedBlocks = new List<GridIndex>();
            public List<GridIndex> AutomaticBlocks = new List<GridIndex>();
            /// <summary>"u,v=Prefab" entries, as the grid stores them.</summary>
            public string[] InitialTiles = new string[0];
        }

        public class BuildingRow
        {
            public string Name;
            /// <summary>Residential, Commercial, Community, Decoration or Unlock.</summary>
            public string Kind;
            public int SizeU;
            public int SizeV;
            public int Surface;
            public Currencies Price;
            public int[] UnlockLevels;
            public int MaxLevel;
            public int BuildSeconds;
            public Currencies UpgradeCost;
            public Currencies Xp;
            public int Value;
            public Currencies Profit;
            public int ProfitSeconds;
            public bool NeedsRoad;
            public int StrictMax;
            public Island Unlocks = Island.None;
        }

        public class RoadRow
        {
            public string Name;
            public int Type;
            public int Surface;
            /// <summary>Road type placed over it to the name of the bridge that replaces it.</summary>
            public Dictionary<int, string> Bridges = new Dictionary<int, string>();
            /// <summary>road, walkway or river: the RoadSelectionPopupState button; null for bridges.</summary>
            public string Tool;
        }

        public static List<IslandRow> Islands()
        {
            List<IslandRow> islands = new List<IslandRow>();
            // Nine columns are read, indices 0 to 8; a row with fewer throws
            // IndexOutOfRangeException.
            foreach (string[] f in Rows(IslandsPath))
            {
                IslandRow row = new IslandRow();
                // Enum.Parse here is case-sensitive and throws ArgumentException on a name that is
                // not an Island member.
                row.Island = (Island)Enum.Parse(typeof(Island), f[0]);
                row.GridPath = StripExtension(f[1]);
                // The size is "u,v", e.g. "40,30" gives SizeU 40 and SizeV 30; a single number
                // leaves size[1] out of range.
                int[] size = Ints(f[2]);
                row.SizeU = size[0];
                row.SizeV = size[1];
                row.BlockSize = Int(f[3]);
                row.BlockPrice = Int(f[4]);
                row.ChestGold = Int(f[5]);
                row.UnlockedBlocks = Blocks(f[6]);
                row.AutomaticBlocks = Blocks(f[7]);
                // Initial tiles are ';'-separated with blank entries dropped, and "-" gives an
                // empty array.
                row.InitialTiles = IsNone(f[8]) ? new string[0] : Split(f[8], ';');
                islands.Add(row);
            }
            return islands;
        }

        public static List<BuildingRow> Buildings()
        {
            List<BuildingRow> buildings = new List<BuildingRow>();
            // Sixteen columns are read, indices 0 to 15.
            foreach (string[] f in Rows(BuildingsPath))
            {
                BuildingRow row = new BuildingRow();
                row.Name = f[0];
                row.Kind = f[1];
                int[] size = Ints(f[2]);
                row.SizeU = size[0];
                row.SizeV = size[1];
                row.Surface = Int(f[3]);
                row.Price = CurrenciesOf(f[4]);
                // Unlock levels are a ','-separated list; "-" gives an empty array.
                row.UnlockLevels = IsNone(f[5]) ? new int[0] : Ints(f[5]);
                row.MaxLevel = Int(f[6]);
                row.BuildSeconds = Int(f[7]);
                row.UpgradeCost = CurrenciesOf(f[8]);
                row.Xp = CurrenciesOf(f[9]);
                row.Value = Int(f[10]);
                row.Profit = CurrenciesOf(f[11]);
                // Profit seconds is the only plain number here that may be "-", which gives 0; the
                // other number columns must parse.
                row.ProfitSeconds = IsNone(f[12]) ? 0 : Int(f[12]);
                // Only the exact text "1" sets NeedsRoad; any other value, such as "true", reads
                // as false.
                row.NeedsRoad = f[13] == "1";
                row.StrictMax = Int(f[14]);
                row.Unlocks = IsNone(f[15]) ? Island.None : (Island)Enum.Parse(typeof(Island), f[15]);
                buildings.Add(row);
            }
            return buildings;
        }

        public static List<RoadRow> Roads()
        {
            List<RoadRow> roads = new List<RoadRow>();
            foreach (string[] f in Rows(RoadsPath))
            {
                RoadRow row = new RoadRow();
                row.Name = f[0];
                row.Type = Int(f[1]);
                row.Surface = Int(f[2]);
                // Bridge entries look like "2>Name;3>Other", giving Bridges[2] = "Name" and
                // Bridges[3] = "Other". A repeated road type keeps the last name, and an entry
                // without '>' throws.
                if (!IsNone(f[3]))
                {
                    foreach (string bridge in Split(f[3], ';'))
                    {
                        string[] parts = bridge.Split('>');
                        row.Bridges[Int(parts[0])] = parts[1].Trim();
                    }
                }
                // "-" leaves Tool null, as the comment on Tool says of bridges.
                row.Tool = IsNone(f[4]) ? null : f[4];
                roads.Add(row);
            }
            return roads;
        }

        /// <summary>
        /// The data lines of a text asset, split on tabs; comments and blank lines are left out.
        /// </summary>
        private static List<string[]> Rows(string path)
        {
            TextAsset asset = Resources.Load<TextAsset>(path);
            // Resources.Load returns null when no asset exists at the path; that is turned here
            // into an exception naming the path.
            if (asset == null)
            {
                throw new InvalidOperationException(string.Format("The island data {0} is missing.", path));
            }

            List<string[]> rows = new List<string[]>();
            foreach (string rawLine in asset.text.Split('\n'))
            {
                // The trailing CR is removed, so files with Windows line endings parse the same.
                string line = rawLine.TrimEnd('\r');
                // A line is a comment when '#' is its first non-blank character; whitespace-only
                // lines are skipped too.
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('\t');
                for (int i = 0; i < fields.Length; i++)
                {
                    // Fields are trimmed after the split, so an empty column stays "" and IsNone
                    // treats it as none.
                    fields[i] = fields[i].Trim();
                }
                rows.Add(fields);
            }
            return rows;
        }

        private static bool IsNone(string field)
        {
            return string.IsNullOrEmpty(field) || field == "-";
        }

        private static string StripExtension(string path)
        {
            int dot = path.LastIndexOf('.');
            // Only the last dot counts, and a dot at position 0 keeps the path whole, e.g.
            // "Islands/GoneGreenlands.txt" becomes "Islands/GoneGreenlands".
            return dot > 0 ? path.Substring(0, dot) : path;
        }

        private static string[] Split(string field, char separator)
        {
            List<string> parts = new List<string>();
            foreach (string part in field.Split(separator))
            {
                // Blank parts are dropped, e.g. " a ; ; b" gives ["a", "b"], so a trailing
                // separator adds nothing.
                if (part.Trim().Length > 0)
                {
                    parts.Add(part.Trim());
                }
            }
            return parts.ToArray();
        }

        private static int Int(string field)
        {
            // Invariant culture and NumberStyles.Integer allow a sign and surrounding spaces;
            // anything else throws FormatException, and out-of-range values throw
            // OverflowException.
            return int.Parse(field, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        private static int[] Ints(string field)
        {
            // Goes through Split, so empty entries vanish: "3,,5" gives [3, 5].
            string[] parts = Split(field, ',');
            int[] values = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                values[i] = Int(parts[i]);
            }
            return values;
        }

        private static List<GridIndex> Blocks(string field)
        {
            List<GridIndex> blocks = new List<GridIndex>();
            if (!IsNone(field))
            {
                foreach (string block in Split(field, ';'))
                {
                    // Each block is "u,v", e.g. "0,0;1,0" gives the blocks (0,0) and (1,0).
                    int[] uv = Ints(block);
                    blocks.Add(new GridIndex(uv[0], uv[1]));
                }
            }
            return blocks;
        }

        private static Currencies CurrenciesOf(string field)
        {
            Currencies currencies;
            // Unlike Int, a currency field that fails to parse does not throw; it yields a new
            // Currencies, the same as "-".
            if (IsNone(field) || !Currencies.TryParse(field, out currencies))
            {
                return new Currencies();
            }
            return currencies;
        }
    }
}
