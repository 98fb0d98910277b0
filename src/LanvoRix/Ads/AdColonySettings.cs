/*
 * Reads AdColony settings through SettingsObject key lookups, each with a default for when the key
 * is unset, and lists the three keys through GetKeys.
 */
namespace LanvoRix.Ads
{
    using System.Collections.Generic;

    public class AdColonySettings : SettingsObject<AdColonySettings>
    {
		private const string AppIdKey = "AppId";
		private const string ZoneIdKey = "ZoneId";
		private const string WeightKey = "Weight";
        
        public AdColonySettings ()
        {
        }

        public string AppVersion
        {
            // Built from fixed numbers, not from any stored setting.
            get { return string.Format("build:{0},version:{1}", 15019, "1.2.13"); }
        }

        public string AppId
        {
            get { return GetSetting(AppIdKey, string.Empty); }
        }

        public string ZoneId
        {
            get { return GetSetting(ZoneIdKey, string.Empty); }
        }

		/// <summary>
		/// An unset key gives "1". Text that int.Parse rejects, such as "abc" or an out-of-range
		/// number, also returns 1.
		/// </summary>
		public int Weight
		{
			get
			{
				string stringValue = GetSetting(WeightKey, "1");
				try
				{
					return int.Parse(stringValue);
				}
				catch
				{
				}
				return 1;
			}
		}
        
        public override List<string> GetKeys ()
        {
            List<string> keys = new List<string>();
            keys.Add(AppIdKey);
            keys.Add(ZoneIdKey);
            keys.Add(WeightKey);
            return keys;
        }
    }
}
