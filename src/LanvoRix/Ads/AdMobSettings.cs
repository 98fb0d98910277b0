/*
 * Turns stored ad settings into typed values: a single publisher id, comma-separated id lists
 * split into arrays, and a three-way child-directed flag. Interstitial ids are stored under a
 * separate prefixed key for each InterstitialType. GetKeys walks every enum value, so each type
 * gets its own entry next to the fixed keys.
 */
namespace LanvoRix.Ads
{
    using System.Collections.Generic;

    public class AdMobSettings : SettingsObject<AdMobSettings>
    {
        private const string PublisherIdKey = "PublisherId";
        private const string InterstitialIdsKeyPrefix = "InterstitialIds_";
        private const string BannerIdsKey = "BannerIds";
		private const string ChildDirectedTreatmentKey = "ChildDirectedTreatment";

        public AdMobSettings()
        {
        }

        public string PublisherId
        {
            get { return GetSetting(PublisherIdKey, string.Empty); }
        }

        /// <summary>
        /// An unset key returns an array holding one empty string, because splitting the empty
        /// default still yields one element. "a,b" yields two ids.
        /// </summary>
        public string[] GetInterstitialIds(InterstitialType type)
        {
            return GetSetting(GetInterstitialIdsKey(type), string.Empty).Split(',');
        }

        public string[] BannerIds
        {
            get { return GetSetting(BannerIdsKey, string.Empty).Split(','); }
        }

		/// <summary>
		/// Matches "yes" or "no" in any letter case. Anything else, including an unset key, gives
		/// DontCare.
		/// </summary>
		public ChildDirected ChildDirectedTreatment
		{
			get
			{
				string value = GetSetting(ChildDirectedTreatmentKey, string.Empty);
				if ("yes".Equals(value, System.StringComparison.OrdinalIgnoreCase))
				{
					return ChildDirected.Yes;
				}
				if ("no".Equals(value, System.StringComparison.OrdinalIgnoreCase))
				{
					return ChildDirected.No;
				}
				return ChildDirected.DontCare;
			}
		}

        /// <summary>
        /// The key is the prefix followed by the enum member's name; for example, a member named
        /// Foo gives "InterstitialIds_Foo".
        /// </summary>
        protected string GetInterstitialIdsKey(InterstitialType type)
        {
            return InterstitialIdsKeyPrefix + type.ToString();
        }

        public override List<string> GetKeys()
        {
            List<string> keys = new List<string>();
            keys.Add(PublisherIdKey);
            keys.Add(BannerIdsKey);
            foreach (InterstitialType type in System.Enum.GetValues(typeof(InterstitialType)))
            {
                keys.Add(GetInterstitialIdsKey(type));
            }
			keys.Add(ChildDirectedTreatmentKey);
            return keys;
        }

		public enum ChildDirected
		{
			Yes,
			No,
			DontCare
		}
    }
}
