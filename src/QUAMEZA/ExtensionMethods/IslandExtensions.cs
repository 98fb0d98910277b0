using System;
using CIG.Translation;

namespace QUAMEZA.ExtensionMethods
{
    public static class IslandExtensions
    {
        /// <summary>
        /// True for every named island, false for None and numbers outside the enum.
        /// </summary>
        public static bool IsValid(this Island island)
        {
            return island != Island.None && Enum.IsDefined(typeof(Island), island);
        }

        /// <summary>
        /// True when this build has the island, i.e. the islands manager can load it; others are
        /// "coming soon".
        /// </summary>
        public static bool IsAvailable(this Island island)
        {
            CIGIslandsManager manager = CIGIslandsManager.InstanceIfAvailable;
            return island.IsValid() && manager != null && manager.HasIsland(island);
        }

        /// <summary>
        /// The localized name; the key is the enum name, e.g. "GoneGreenlands".
        /// </summary>
        public static ILocalizedString GetDisplayName(this Island island)
        {
            return Localization.Key(island.ToString());
        }
    }
}
