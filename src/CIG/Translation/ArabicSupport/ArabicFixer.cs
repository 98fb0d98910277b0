/*
 * Runs ArabicFixerTool.FixLine over text one line at a time. Line breaks are first normalized to
 * Environment.NewLine, each line is fixed on its own, and the lines are joined again with
 * Environment.NewLine. The two options are written to static fields on ArabicFixerTool, so they
 * also hold for later FixLine calls.
 */
namespace CIG.Translation.ArabicSupport
{
    public class ArabicFixer
    {

        public static string Fix(string str)
        {
            // Defaults are no tashkeel and Hindu numbers on.
            return Fix(str, false, true);
        }

        /// <summary>
        /// str must not be null, because Contains is called on it straight away.
        /// </summary>
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            ArabicFixerTool.showTashkeel = showTashkeel;
            ArabicFixerTool.useHinduNumbers = useHinduNumbers;

            if (str.Contains("\n"))
            {
                str = str.Replace("\n", System.Environment.NewLine);
            }

            if (!str.Contains(System.Environment.NewLine))
            {
                return ArabicFixerTool.FixLine(str);
            }

            string[] enters = { System.Environment.NewLine };
            // Example: "a\nb" on a platform whose NewLine is "\n" splits into {"a","b"}, and each
            // part is fixed and joined back with NewLine.
            string[] lines = str.Split(enters, System.StringSplitOptions.None);

            if (lines.Length == 0 || lines.Length == 1)
                return ArabicFixerTool.FixLine(str);

            string s = ArabicFixerTool.FixLine(lines[0]);
            int c = 1;
            if (lines.Length > 1)
                for (; c < lines.Length; c++)
                {
                    s += System.Environment.NewLine + ArabicFixerTool.FixLine(lines[c]);
                }

            return s;
        }

    }
}
