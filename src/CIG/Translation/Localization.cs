using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CIG.Translation
{
    /// <summary>
    /// Builds the game's texts and holds the current culture. The strings of each culture live in
    /// Data/Strings/&lt;identifier&gt;.txt as "key=value" lines ("\n" in a value is a line break,
    /// lines starting with '#' are comments). A key with no string shows as the key itself.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// A language the game has strings for, named by its strings file ("en", "ar", ...).
        /// </summary>
        public sealed class Culture
        {
            public Culture(string identifier)
            {
                Identifier = identifier;
                try
                {
                    FormatProvider = CultureInfo.GetCultureInfo(identifier);
                }
                catch (CultureNotFoundException)
                {
                    FormatProvider = CultureInfo.InvariantCulture;
                }
                NativeName = string.IsNullOrEmpty(FormatProvider.Name) ? identifier : FormatProvider.NativeName;
            }

            public string Identifier { get; private set; }

            /// <summary>
            /// The language's own name for itself, for the language list.
            /// </summary>
            public string NativeName { get; private set; }

            /// <summary>
            /// Number and format conventions of the language.
            /// </summary>
            public CultureInfo FormatProvider { get; private set; }

            public bool IsArabic
            {
                get { return Identifier.Split('-')[0].Equals("ar", StringComparison.OrdinalIgnoreCase); }
            }

            public override string ToString()
            {
                return Identifier;
            }
        }

        public const string DefaultCultureIdentifier = "en";

        public static readonly ILocalizedString EmptyLocalizedString = new LiteralLocalizedString(string.Empty);
        public static readonly ILocalizedString LiteralNewLineString = new LiteralLocalizedString("\n");

        /// <summary>
        /// Raised after CurrentCulture changes, so shown texts can translate themselves again.
        /// </summary>
        public static event Action CultureChangedEvent;

        private static readonly Culture[] _availableCultures = FindCultures();
        private static Culture _currentCulture;
        private static Dictionary<string, string> _strings;

        private static string StringsDirectory
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Data", "Strings"); }
        }

        /// <summary>
        /// One culture per strings file, the default culture first.
        /// </summary>
        public static Culture[] AvailableCultures
        {
            get { return _availableCultures; }
        }

        /// <summary>
        /// The culture texts are translated in: the default culture until one is set.
        /// </summary>
        public static Culture CurrentCulture
        {
            get
            {
                if (_currentCulture == null)
                {
                    Load(_availableCultures[0]);
                }
                return _currentCulture;
            }
            set
            {
                if (value == null || value == _currentCulture)
                {
                    return;
                }
                Load(value);
                if (CultureChangedEvent != null)
                {
                    CultureChangedEvent();
                }
            }
        }

        public static bool IsCurrentCultureArabic
        {
            get { return CurrentCulture.IsArabic; }
        }

        /// <summary>
        /// The available culture that best fits an identifier such as "en-US": the same
        /// identifier, else the same language, else null.
        /// </summary>
        public static Culture FindCulture(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return null;
            }
            foreach (Culture culture in _availableCultures)
            {
                if (culture.Identifier.Equals(identifier, StringComparison.OrdinalIgnoreCase))
                {
                    return culture;
                }
            }
            string language = identifier.Split('-', '_')[0];
            foreach (Culture culture in _availableCultures)
            {
                if (culture.Identifier.Split('-')[0].Equals(language, StringComparison.OrdinalIgnoreCase))
                {
                    return culture;
                }
            }
            return null;
        }

        public static ILocalizedString Key(string key)
        {
            return new KeyLocalizedString(key);
        }

        public static ILocalizedString Literal(string text)
        {
            return new LiteralLocalizedString(text);
        }

        /// <summary>
        /// A whole number with the culture's digit grouping, e.g. 12500 shows "12,500" in English.
        /// A fraction is rounded.
        /// </summary>
        public static ILocalizedString Integer(decimal value)
        {
            return new NumberLocalizedString(value, 0);
        }

        /// <summary>
        /// A fraction as a percentage, 1f being 100%, through the "percentage" string.
        /// </summary>
        public static ILocalizedString Percentage(float fraction, int decimals = 0)
        {
            return Format(Key("percentage"), new NumberLocalizedString((decimal)fraction * 100m, decimals));
        }

        /// <summary>
        /// The translation of format is a composite format ("{0}") filled with the translated
        /// arguments.
        /// </summary>
        public static ILocalizedString Format(ILocalizedString format, params ILocalizedString[] args)
        {
            return new FormatLocalizedString(format, args);
        }

        /// <summary>
        /// An untranslated composite format ("{0}:\n{1}") filled with the translated arguments.
        /// </summary>
        public static ILocalizedString Format(string format, params ILocalizedString[] args)
        {
            return new FormatLocalizedString(Literal(format), args);
        }

        public static ILocalizedString Concat(params ILocalizedString[] parts)
        {
            return new ConcatLocalizedString(parts);
        }

        public static bool IsNullOrEmpty(ILocalizedString localizedString)
        {
            return localizedString == null || string.IsNullOrEmpty(localizedString.Translate());
        }

        /// <summary>
        /// A short duration: the largest unit that is not zero and, unless largestUnitOnly, the
        /// next one when it is not zero. 90 seconds shows "1m 30s", 2 hours "2h".
        /// </summary>
        public static ILocalizedString TimeSpan(System.TimeSpan timeSpan, bool largestUnitOnly)
        {
            long[] values = SplitTimeSpan(timeSpan);
            int first = 0;
            while (first < values.Length - 1 && values[first] == 0)
            {
                first++;
            }
            List<ILocalizedString> parts = new List<ILocalizedString>();
            parts.Add(TimeUnit(first, values[first]));
            if (!largestUnitOnly && first < values.Length - 1 && values[first + 1] != 0)
            {
                parts.Add(Literal(" "));
                parts.Add(TimeUnit(first + 1, values[first + 1]));
            }
            return Concat(parts.ToArray());
        }

        /// <summary>
        /// A duration in every unit down to seconds, e.g. "1d 2h 0m 5s"; hideLeadingZeroUnits
        /// leaves out the zero units before the first that is not zero ("2h 0m 5s").
        /// </summary>
        public static ILocalizedString FullTimeSpan(System.TimeSpan timeSpan, bool hideLeadingZeroUnits)
        {
            long[] values = SplitTimeSpan(timeSpan);
            int first = 0;
            while (hideLeadingZeroUnits && first < values.Length - 1 && values[first] == 0)
            {
                first++;
            }
            List<ILocalizedString> parts = new List<ILocalizedString>();
            for (int i = first; i < values.Length; i++)
            {
                if (i > first)
                {
                    parts.Add(Literal(" "));
                }
                parts.Add(TimeUnit(i, values[i]));
            }
            return Concat(parts.ToArray());
        }

        /// <summary>
        /// The current culture's string for key, or the key itself when it has none.
        /// </summary>
        internal static string GetString(string key)
        {
            if (_currentCulture == null)
            {
                Load(_availableCultures[0]);
            }
            string value;
            return _strings.TryGetValue(key, out value) ? value : key;
        }

        private static readonly string[] TimeUnitKeys = { "time_days_short", "time_hours_short", "time_minutes_short", "time_seconds_short" };

        private static ILocalizedString TimeUnit(int unit, long value)
        {
            return Format(Key(TimeUnitKeys[unit]), Integer(value));
        }

        /// <summary>
        /// Days, hours, minutes and whole seconds; a negative span counts as zero.
        /// </summary>
        private static long[] SplitTimeSpan(System.TimeSpan timeSpan)
        {
            if (timeSpan < System.TimeSpan.Zero)
            {
                timeSpan = System.TimeSpan.Zero;
            }
            return new long[] { timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds };
        }

        private static Culture[] FindCultures()
        {
            List<string> identifiers = new List<string>();
            if (Directory.Exists(StringsDirectory))
            {
                foreach (string file in Directory.GetFiles(StringsDirectory, "*.txt"))
                {
                    identifiers.Add(Path.GetFileNameWithoutExtension(file));
                }
            }
            identifiers.Sort(StringComparer.OrdinalIgnoreCase);
            identifiers.Remove(DefaultCultureIdentifier);
            identifiers.Insert(0, DefaultCultureIdentifier);
            return identifiers.ConvertAll(identifier => new Culture(identifier)).ToArray();
        }

        private static void Load(Culture culture)
        {
            Dictionary<string, string> strings = new Dictionary<string, string>();
            string path = Path.Combine(StringsDirectory, culture.Identifier + ".txt");
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    int separator = line.IndexOf('=');
                    if (separator <= 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    strings[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
                }
            }
            _strings = strings;
            _currentCulture = culture;
        }
    }
}
