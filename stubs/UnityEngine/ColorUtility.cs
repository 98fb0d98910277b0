// Stand-in for the Unity engine: colours from HTML strings ("#RGB", "#RRGGBB", "#RGBA", "#RRGGBBAA" or a colour name).
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { "red", "#FF0000FF" }, { "cyan", "#00FFFFFF" }, { "blue", "#0000FFFF" }, { "darkblue", "#0000A0FF" },
            { "lightblue", "#ADD8E6FF" }, { "purple", "#800080FF" }, { "yellow", "#FFFF00FF" }, { "lime", "#00FF00FF" },
            { "fuchsia", "#FF00FFFF" }, { "white", "#FFFFFFFF" }, { "silver", "#C0C0C0FF" }, { "grey", "#808080FF" },
            { "gray", "#808080FF" }, { "black", "#000000FF" }, { "orange", "#FFA500FF" }, { "brown", "#A52A2AFF" },
            { "maroon", "#800000FF" }, { "green", "#008000FF" }, { "olive", "#808000FF" }, { "navy", "#000080FF" },
            { "teal", "#008080FF" }, { "aqua", "#00FFFFFF" }, { "magenta", "#FF00FFFF" }
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string named;
            if (htmlString[0] != '#')
            {
                if (!Names.TryGetValue(htmlString.ToLowerInvariant(), out named)) return false;
                htmlString = named;
            }
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                string wide = "";
                foreach (char c in hex) wide += new string(c, 2);
                hex = wide;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            uint value;
            if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value)) return false;
            if (hex.Length == 6) value = (value << 8) | 0xFF;
            color = new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
            return true;
        }
    }
}
