using System;
using System.Collections.Generic;
using System.Text;

namespace CIG.Translation.ArabicSupport
{
    /// <summary>
    /// Reshapes one line of Arabic for a text renderer that neither joins letters nor lays out
    /// right-to-left: each letter becomes its isolated, final, initial or medial presentation
    /// form, lam-alef pairs become their ligature, and the line is reversed into visual order
    /// with runs of left-to-right text (Latin words, numbers) kept readable.
    /// </summary>
    public static class ArabicFixerTool
    {
        /// <summary>
        /// Keeps the vowel marks (harakat); otherwise they are removed.
        /// </summary>
        public static bool showTashkeel = false;

        /// <summary>
        /// Writes the digits 0-9 as Arabic-Indic digits.
        /// </summary>
        public static bool useHinduNumbers = true;

        /// <summary>
        /// Letter -> its isolated presentation form; the final, initial and medial forms follow
        /// it in that order. Letters that join only to the previous letter have two forms.
        /// </summary>
        private static readonly Dictionary<char, char> IsolatedForms = new Dictionary<char, char>();
        private static readonly HashSet<char> DualJoining = new HashSet<char>();

        private const char Tatweel = '\u0640';
        private const char Lam = '\u0644';

        static ArabicFixerTool()
        {
            // Two-form letters: they join to the letter before them but never to the next.
            AddLetters(false, "\u0622\uFE81", "\u0623\uFE83", "\u0624\uFE85", "\u0625\uFE87", "\u0627\uFE8D",
                "\u0629\uFE93", "\u062F\uFEA9", "\u0630\uFEAB", "\u0631\uFEAD", "\u0632\uFEAF", "\u0648\uFEED",
                "\u0649\uFEEF", "\u0698\uFB8A");
            AddLetters(true, "\u0626\uFE89", "\u0628\uFE8F", "\u062A\uFE95", "\u062B\uFE99", "\u062C\uFE9D",
                "\u062D\uFEA1", "\u062E\uFEA5", "\u0633\uFEB1", "\u0634\uFEB5", "\u0635\uFEB9", "\u0636\uFEBD",
                "\u0637\uFEC1", "\u0638\uFEC5", "\u0639\uFEC9", "\u063A\uFECD", "\u0641\uFED1", "\u0642\uFED5",
                "\u0643\uFED9", "\u0644\uFEDD", "\u0645\uFEE1", "\u0646\uFEE5", "\u0647\uFEE9", "\u064A\uFEF1",
                "\u067E\uFB56", "\u0686\uFB7A", "\u06A9\uFB8E", "\u06AF\uFB92", "\u06CC\uFBFC");
        }

        private static void AddLetters(bool dualJoining, params string[] pairs)
        {
            foreach (string pair in pairs)
            {
                IsolatedForms[pair[0]] = pair[1];
                if (dualJoining)
                {
                    DualJoining.Add(pair[0]);
                }
            }
        }

        public static string FixLine(string line)
        {
            if (string.IsNullOrEmpty(line) || !ContainsArabic(line))
            {
                return line;
            }
            return ToVisualOrder(Shape(line));
        }

        private static bool ContainsArabic(string line)
        {
            foreach (char c in line)
            {
                if (c >= '\u0600' && c <= '\u06FF')
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsTashkeel(char c)
        {
            return (c >= '\u0610' && c <= '\u061A') || (c >= '\u064B' && c <= '\u065F') || c == '\u0670'
                || (c >= '\u06D6' && c <= '\u06ED');
        }

        private static bool Joins(char c)
        {
            return c == Tatweel || IsolatedForms.ContainsKey(c);
        }

        private static bool JoinsForward(char c)
        {
            return c == Tatweel || DualJoining.Contains(c);
        }

        private static char LamAlefIsolated(char alef)
        {
            switch (alef)
            {
                case '\u0622': return '\uFEF5';
                case '\u0623': return '\uFEF7';
                case '\u0625': return '\uFEF9';
                case '\u0627': return '\uFEFB';
                default: return '\0';
            }
        }

        /// <summary>
        /// Letters in logical order, replaced by their contextual presentation forms.
        /// </summary>
        private static string Shape(string line)
        {
            List<char> chars = new List<char>();
            foreach (char c in line)
            {
                if (!showTashkeel && IsTashkeel(c))
                {
                    continue;
                }
                chars.Add(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            }

            StringBuilder shaped = new StringBuilder(chars.Count);
            for (int i = 0; i < chars.Count; i++)
            {
                char c = chars[i];
                if (!IsolatedForms.ContainsKey(c))
                {
                    shaped.Append(c);
                    continue;
                }

                int previous = Neighbour(chars, i, -1);
                int next = Neighbour(chars, i, 1);
                bool joinsPrevious = previous >= 0 && JoinsForward(chars[previous]);

                if (c == Lam && next >= 0 && LamAlefIsolated(chars[next]) != '\0')
                {
                    // The ligature takes the lam's place and the alef's marks follow it.
                    shaped.Append((char)(LamAlefIsolated(chars[next]) + (joinsPrevious ? 1 : 0)));
                    chars.RemoveAt(next);
                    continue;
                }

                bool joinsNext = DualJoining.Contains(c) && next >= 0 && Joins(chars[next]);
                int form = joinsPrevious ? (joinsNext ? 3 : 1) : (joinsNext ? 2 : 0);
                shaped.Append((char)(IsolatedForms[c] + form));
            }
            return shaped.ToString();
        }

        /// <summary>
        /// The index of the nearest character in direction step that is not a vowel mark, or -1.
        /// </summary>
        private static int Neighbour(List<char> chars, int index, int step)
        {
            for (int i = index + step; i >= 0 && i < chars.Count; i += step)
            {
                if (!IsTashkeel(chars[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        private static bool IsLeftToRight(char c)
        {
            return (c >= '0' && c <= '9') || (c >= '\u0660' && c <= '\u0669')
                || (char.IsLetter(c) && c < '\u0590');
        }

        private static bool ContainsLeftToRight(char[] chars, int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                if (IsLeftToRight(chars[i]))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsArabicLetter(char c)
        {
            return char.IsLetter(c) && ((c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF')
                || (c >= '\uFE70' && c <= '\uFEFF'));
        }

        /// <summary>
        /// Reverses the line with brackets mirrored, then turns back around each stretch between
        /// Arabic letters that holds left-to-right text (a Latin word, a number), so "123 (Game)"
        /// still reads left to right.
        /// </summary>
        private static string ToVisualOrder(string logical)
        {
            char[] visual = new char[logical.Length];
            for (int i = 0; i < logical.Length; i++)
            {
                visual[logical.Length - 1 - i] = Mirror(logical[i]);
            }

            int start = 0;
            while (start < visual.Length)
            {
                if (IsArabicLetter(visual[start]))
                {
                    start++;
                    continue;
                }
                int end = start;
                while (end + 1 < visual.Length && !IsArabicLetter(visual[end + 1]))
                {
                    end++;
                }
                int next = end + 1;
                while (start <= end && char.IsWhiteSpace(visual[start]))
                {
                    start++;
                }
                while (end >= start && char.IsWhiteSpace(visual[end]))
                {
                    end--;
                }
                if (ContainsLeftToRight(visual, start, end))
                {
                    Array.Reverse(visual, start, end - start + 1);
                    for (int i = start; i <= end; i++)
                    {
                        visual[i] = Mirror(visual[i]);
                    }
                }
                start = next;
            }
            return new string(visual);
        }

        private static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }
    }
}
