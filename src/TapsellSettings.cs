/*
 * Asset-backed settings, created from the editor's Settings menu, that read an app id, a zone and
 * an integer weight, and list the three keys through GetKeys.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "TapsellSettings.asset", menuName = "Settings/Tapsell Settings", order = 1000)]
public class TapsellSettings : LanvoRix.SettingsObject<TapsellSettings>
{
	private const string AppIdKey = "AppId";
	private const string ZoneKey = "Zone";
	private const string WeightKey = "Weight";

	public string AppId
	{
		get { return GetSetting(AppIdKey, string.Empty); }
	}

	public string Zone
	{
		get { return GetSetting(ZoneKey, string.Empty); }
	}

	public int Weight
	{
		get
		{
			string stringValue = GetSetting(WeightKey, "1");
			int result;
			// An unset key or text that is not a number, such as "x", returns 1.
			if (int.TryParse(stringValue, out result))
				return result;
			return 1;
		}
	}

	public override List<string> GetKeys()
	{
		List<string> keys = new List<string>();
		keys.Add(AppIdKey);
		keys.Add(ZoneKey);
		keys.Add(WeightKey);
		return keys;
	}
}
