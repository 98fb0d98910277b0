/*
 * Holds an island's JSON data with an island value, a player uuid and a timestamp, and converts
 * them to and from a string-keyed storage dictionary.
 */
using UnityEngine;
using System.Collections;
using IXBERO.Storage;
using IXBERO.Cloud.Boomlagoon.JSON;
using System;
using System.Collections.Generic;

public class VisitingIsland : IStorable {

	private const string DataKey = "data";
	private const string IslandKey = "island";
	private const string PlayerUuidKey = "playeruuid";
	private const string TimeKey = "time";

    public VisitingIsland() {
        Data = new IXBERO.Cloud.Boomlagoon.JSON.JSONObject();
        Time = DateTime.MinValue;
        Island = Island.None;
        PlayerUuid = string.Empty;
    }

	public VisitingIsland(Island island, string uuid, JSONObject data) {
		Data = data;
		Island = island;
		PlayerUuid = uuid;
		Time = DateTime.UtcNow;
	}

    public JSONObject Data {get; private set;}
    public DateTime Time {get; private set;}
	public bool UnLocked { get { return Data.ToString() != "{}"; } }
    public Island Island {get; private set;}
    public string PlayerUuid {get; private set;}

    #region IStorable implementation
    public virtual void FromStorage(IDictionary<string, object> dict)
    {
		// A missing key leaves the current value as it is, so a partial dictionary overwrites only
		// what it contains.
		if (dict.ContainsKey(DataKey))
			Data = JSONObject.Parse((string)dict[DataKey]);

		if (dict.ContainsKey(IslandKey))
			Island = (Island)(int)dict[IslandKey];

		if (dict.ContainsKey(PlayerUuidKey))
			PlayerUuid = (string)dict[PlayerUuidKey];

		if (dict.ContainsKey(TimeKey))
			Time = new DateTime((long)dict[TimeKey]);
	}

    public virtual IDictionary<string, object> ToStorage()
    {
        var d = new Dictionary<string, object>();

		d[DataKey] = Data.ToString();
        // The island is stored as its int value and cast back in FromStorage, so renumbering the
        // enum changes the meaning of stored data.
        d[IslandKey] = (int)Island;
        d[PlayerUuidKey] = PlayerUuid;
        d[TimeKey] = Time.Ticks;

        return d;
    }
    #endregion
}
