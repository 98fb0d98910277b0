using System;
using System.Collections.Generic;
using IXBERO.Scheduling;
using IXBERO.Storage;

/// <summary>
/// Tracks likes given from this device in permanent storage. Each liked install uuid maps to the
/// time of the like, and the uuid plus "likes" holds the like count seen at that moment.
/// </summary>
public class LikeRegistrar
{
	const string StorageKey = "LikeRegistrar";
	/// <summary>
	/// 24 hours; older likes stop counting and are removed on the next Cleanup.
	/// </summary>
	const double LikeExpireTimeSeconds = 86400.0;
	const int VotesAvailable = 10;
	
	static Dictionary<string, object> storage
	{
		get
		{
			return Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey);
		}
	}

	///<summary>
	/// Number of votes available within the specified time
	///<summary>
	public static int VotesLeft
	{
		get
		{
			// For example, 3 likes in the last 24 hours leaves 7.
			return VotesAvailable - Cleanup();
		}
	}
	
	///<summary>
	/// Returns true if voted for this uuid within the expire time
	///<summary>
    public static bool HaveVotedFor(string installUuid)
	{
		Cleanup();
		return storage.ContainsKey(installUuid);
	}

	///<summary>
	/// Save to storage that you have liked this player
	///<summary>
	public static void SaveVoteFor(string installUuid)
	{
		// Cleanup only counts and expires values stored as double.
		storage[installUuid] = Timing.UtcNow;
	}

	///<summary>
	/// Save to storage how many likes a player had when you clicked like
	///<summary>
	public static void SaveNumberOfLikes(string installUuid, int likes)
	{
		// Keys with this suffix are skipped by Cleanup, so they are neither counted nor expired.
		storage[installUuid + "likes"] = likes;
	}

	///<summary>
	/// Gets how many likes a player had when you clicked like
	///<summary>
	public static int GetNumberOfLikes(string installUuid)
	{
		Cleanup();
		if (storage.ContainsKey(installUuid + "likes"))
			return (int)storage[installUuid + "likes"];
		return 0;
	}

	///<summary>
	/// This function cleans up all dates that aren't valid anymore
	///<summary>
	private static int Cleanup()
	{
		// Keys are copied first because entries are removed while looping.
		List<string> keys = new List<string>(storage.Keys);
		double time = Timing.UtcNow;
		int numVotes = 0;
 
		foreach( string key in keys)
		{
			if(key.EndsWith("likes"))
				continue;

			object val = storage[key];
			if(val is double)
			{
				double valDouble = (double)val;
				if(time - valDouble > LikeExpireTimeSeconds)
				{
					storage.Remove(key);
				}
				else
				{
					numVotes++;
				}
			}
		}
		return numVotes;
	}
}
