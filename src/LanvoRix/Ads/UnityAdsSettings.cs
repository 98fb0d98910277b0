/*
 * Exposes the one stored app id, empty when unset, and reports that single key through GetKeys.
 */
namespace LanvoRix.Ads
{
    using System.Collections.Generic;

    public class UnityAdsSettings : SettingsObject<UnityAdsSettings>
    {
        private const string AppIdKey = "AppId";
        
        public UnityAdsSettings ()
        {
        }
        
        public string AppId
        {
            get { return GetSetting(AppIdKey, string.Empty); }
        }
        
        public override List<string> GetKeys ()
        {
            List<string> keys = new List<string>();
            keys.Add(AppIdKey);
            return keys;
        }
    }
}
