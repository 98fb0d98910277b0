/*
 * Reads the app id and an integer weight from stored settings, and lists both keys through
 * GetKeys.
 */
namespace LanvoRix.Ads
{
    using System.Collections.Generic;

    public class VungleSettings : SettingsObject<VungleSettings>
    {
		private const string AppIdKey = "AppId";
		private const string WeightKey = "Weight";
        
        public VungleSettings ()
        {
        }

        public string AppId
        {
            get { return GetSetting(AppIdKey, string.Empty); }
        }

		/// <summary>
		/// Returns 1 both when the key is unset and when the stored text is not a valid int.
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
            keys.Add(WeightKey);
            return keys;
        }
    }
}
