/*
 * Holds one leaderboard row: an install id, a name, four tie-break scores, a vote count and an
 * island-ready flag. It converts to and from a string-keyed dictionary through IStorable.
 * Playername and InstallUuid are read-only aliases for Username and Sagid. ToStorage writes every
 * field, so FromStorage on its output restores the same values.
 */
using System;
using IXBERO.Storage;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
	public class LeaderboardEntry : IStorable, ILeaderboardEntry
	{
        private const string UsernameKey = "Username";
		private const string PrimaryScoreKey = "PrimaryScore";
		private const string SecondaryScoreKey = "SecondaryScore";
		private const string TertiaryScoreKey = "TertiaryScore";
		private const string QuaternaryScoreKey = "QuaternaryScore";
		/// <summary>
		/// This is the stored key text; changing it would stop FromStorage finding values saved
		/// under the old key.
		/// </summary>
		private const string SagidKey = "SagId";
		private const string VotesKey = "Votes";
		private const string IslandReadyKey = "IslandReady";

		public LeaderboardEntry(string sagid, string username, int primaryScore, int secondaryScore, int tertiaryScore, int quaternaryScore, int votes, bool islandReady)
		{
			Sagid = sagid;
			Username = username;
			PrimaryScore = primaryScore;
			SecondaryScore = secondaryScore;
			TertiaryScore = tertiaryScore;
			QuaternaryScore = quaternaryScore;
			Votes = votes;
            IslandReady = islandReady;
		}

		/// <summary>
		/// The parameterless constructor leaves all fields at their defaults until FromStorage or
		/// the setters fill them.
		/// </summary>
		public LeaderboardEntry() {}

		public string Playername
		{
			get { return Username; }
		}

		public string InstallUuid
		{
			get { return Sagid; }
		}

		public int Votes { get; set; }
		public bool IslandReady { get; set; }
		public string Username { get; set; }
		public string Sagid { get; set; }
		public int PrimaryScore { get; set; }
		public int SecondaryScore { get; set; }
		public int TertiaryScore { get; set; }
		public int QuaternaryScore { get; set; }
		/// <summary>
		/// Rank is only written through SetRank.
		/// </summary>
		[Obsolete("Use Leaderboard.GetRank(LeaderboardEntry myEntry)")]
		public int Rank { get; private set; }
		
		public void SetRank(int rank)
		{
			Rank = rank;
		}
		#region IStorable implementation
		/// <summary>
		/// Fields whose key is missing keep their current value, so a default-constructed entry
		/// reads absent scores as 0 and absent strings as null.
		/// </summary>
		void IStorable.FromStorage(IDictionary<string, object> dict)
		{
			if(dict.ContainsKey(UsernameKey))
				Username = (string)dict[UsernameKey];
			// Unboxing with (int) needs a boxed int exactly; a boxed long or double under this key
			// throws InvalidCastException.
			if(dict.ContainsKey(PrimaryScoreKey))
				PrimaryScore = (int)dict[PrimaryScoreKey];
			if(dict.ContainsKey(SecondaryScoreKey))
				SecondaryScore = (int)dict[SecondaryScoreKey];
			if(dict.ContainsKey(TertiaryScoreKey))
				TertiaryScore = (int)dict[TertiaryScoreKey];
			if(dict.ContainsKey(QuaternaryScoreKey))
				QuaternaryScore = (int)dict[QuaternaryScoreKey];
			if(dict.ContainsKey(SagidKey))
				Sagid = (string)dict[SagidKey];
			if(dict.ContainsKey(VotesKey))
				Votes = (int)dict[VotesKey];
            if (dict.ContainsKey(IslandReadyKey))
                IslandReady = (bool)dict[IslandReadyKey];
		}

		IDictionary<string, object> IStorable.ToStorage()
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict[UsernameKey] = Username;
			dict[PrimaryScoreKey] = PrimaryScore;
			dict[SecondaryScoreKey] = SecondaryScore;
			dict[TertiaryScoreKey] = TertiaryScore;
			dict[QuaternaryScoreKey] = QuaternaryScore;
			dict[SagidKey] = Sagid;
			dict[VotesKey] = Votes;
            dict[IslandReadyKey] = IslandReady;
            return dict;
		}
		#endregion
	}
}
