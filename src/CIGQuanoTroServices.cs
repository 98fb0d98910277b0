using System.Collections;
using UnityEngine;
using IXBERO.Cloud;
using System.Collections.Generic;
using CIG;
using IXBERO.Scheduling;
using System;
using IXBERO.Core;
using LanvoRix;

/// <summary>
/// Persistent singleton that routes every playername and leaderboard call through the two
/// controllers built in Awake.
/// </summary>
[IXBERO.Core.PersistentManager]
public sealed class CIGQuanoTroServices : IXBERO.Core.SingletonMonobehaviour<CIGQuanoTroServices>
{
	#region public feilds
	public string leaderboardName = "boards";
	public int leaderboardSize = 100;
	/// <summary>
	/// Given to the leaderboard controller and also used as the wait in leaderboardUpdateLoop.
	/// </summary>
	public int leaderboardSyncInterval = 600; // in seconds
	public string quanoTroGameId;
	public string leaderboardSecret = "YOUR_LEADERBOARD_SECRET"; //Used when signing your own records.
	#endregion
	
	#region private fields
	private IPlayernameController _quanoTroController;

	private ILeaderboardController _leaderboardController;
	private string _countryCode;
	private bool _failedToLoad = false;
	#endregion
	
	#region Loop functions
	protected override void Awake()
	{
		base.Awake();

		// The country code is read before the check below, so an empty code also marks loading as
		// failed.
		_countryCode = GameInterface.Instance.GetCountryCode();

		if ( string.IsNullOrEmpty(_countryCode) ||
			 string.IsNullOrEmpty(quanoTroGameId) ||
			 string.IsNullOrEmpty(leaderboardSecret) )
		{
			// The controllers below are still constructed when this is set. StartLeaderboards and
			// PostNewHighScores check the flag and do nothing, but the other members still call
			// the controllers.
			_failedToLoad = true;
			Debug.LogWarning("CIG quanotro services was loaded with missing editor variables! (Game not loaded from loading screen?)");
		}

	
		_quanoTroController = new IXBERO.Cloud.PlayernameController(quanoTroGameId, 15019, MultiplatformManager.Instance.NativeBindings.UniqueID);
		_leaderboardController = new IXBERO.Cloud.LeaderboardController(_quanoTroController, leaderboardName,
																	   _countryCode, leaderboardSize, leaderboardSyncInterval,
																	   quanoTroGameId, 15019);
	}

	private void Start()
	{
		StartLeaderboards();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    #endregion

    ///<summary>
    /// Used to sort records into a decending list, compared on the primary, secondary,
    /// tertiary and quaternary score in that order.
    ///</summary>
    public
    Comparison<LeaderboardEntry> LeaderboardSort
    {
        get
        {
            // The parameters are named (y, x), so returning x minus y sorts higher scores first.
            // For example, primary 500 against 300 returns -200, which puts the 500 record ahead.
            // Equal primaries fall through to secondary, then tertiary, then quaternary.
            return delegate (LeaderboardEntry y, LeaderboardEntry x)
            {
                if (x.PrimaryScore == y.PrimaryScore)
                {
                    if (x.SecondaryScore == y.SecondaryScore)
                    {
                        if (x.TertiaryScore == y.TertiaryScore)
                        {
                            return (x.QuaternaryScore - y.QuaternaryScore);
                        }
                        else
                        {
                            return (x.TertiaryScore - y.TertiaryScore);
                        }
                    }
                    else
                    {
                        return (x.SecondaryScore - y.SecondaryScore);
                    }
                }
                else
                {
                    return (x.PrimaryScore - y.PrimaryScore);
                }
            };
        }
    }

	
	///<summary>
	///Call this function to start using leaderboards. It registers the install
	///if needed and calls UpdateLeaderboards() at regular intervals (leaderboardSyncInterval).
	///</summary>
	public void StartLeaderboards() 
    {
		if(!_failedToLoad)
        {
			// Registration is requested only when the install is not yet registered. The update
			// loop starts as soon as this call returns.
			if(!_quanoTroController.IsInstallRegistered)
            {
				_quanoTroController.RegisterInstall();
			}
			StartCoroutine(leaderboardUpdateLoop());
		}
	}

    ///<summary>
    ///A co-routine that periodically updates the leaderboards
    ///</summary>
    private IEnumerator leaderboardUpdateLoop()
    {
        // The first update runs at once, then again every leaderboardSyncInterval seconds. Unity
        // stops the loop when this object is destroyed or deactivated.
        while (true)
        {
            _leaderboardController.UpdateLeaderboards();
            yield return new WaitForSeconds(leaderboardSyncInterval);
        }
    }

	///<summary>
	///Gets the install uuid for this instance
	///across all quanotro enabled games
	///</summary>
	public string GetInstallUuid()
    {
		return _quanoTroController.InstallUuid;
	}

	///<summary>
	///Returns true if this installation has been registered with the quanotro service
	///</summary>
	public bool IsRegisteredInstall()
    {
		return _quanoTroController.IsInstallRegistered;
	}

	///<summary>
	///Returns the players name, registered in quanotro
	///</summary>
	public string GetPlayerName()
    {
		return _quanoTroController.PlayerName;
	}

	///<summary>
	///Gets the player uuid for this player across all
	///quanotro connected games.
	///</summary>
	public string GetPlayerUuid()
    {
		return _quanoTroController.PlayerUuid;
	}

	///<summary>
	///This registers a vote for a given player
	///</summary>
	public void VoteForPlayer(string installUuid)
    {
		_leaderboardController.Vote(installUuid, true);
	}

	///<summary>
	///Returns true if the player is linked to a playername
	///</summary>
	public bool IsLinkedToPlayername()
    {
		// Requires both a linked playername and a logged-in player, so a linked install whose
		// player logged out returns false.
		return _quanoTroController.IsLinkedToPlayerName && _quanoTroController.IsPlayerLoggedIn;
	}

	///<summary>
	///Determines whitether or not this installation is 
	///a top player on the local or world leaderboard.
	///<summary>
	public bool IsTopPlayer ()
    {
		// True when this install is in either the global or the country top list.
		return _leaderboardController.InGlobalTop || _leaderboardController.InCountryTop;
	}

	///<summary>
	///Determines if this installation is registered as a connected player
	///</summary>
	///<returns>True: if playerName has played the current game on this install.</returns>
	public bool IsLogedInAndLinked()
    {
		return _quanoTroController.IsLinkedToPlayerName && _quanoTroController.IsPlayerLoggedIn;
	}

	///<summary>
	///Determines if username and password is formatted correctly 
	///<summary>
	///<remarks> Does not check for duplicate username </remarks>
	public bool IsValidUsernameAndPassword(string username, string password)
    {
		return _quanoTroController.IsValidPassword(password) && _quanoTroController.IsValidPlayername(username);
	}

	///<summary>
	/// converts a server string to a localized string
	///</summary>
	public CIG.Translation.ILocalizedString LocalizeServerErrorCode(IXBERO.Cloud.PlayernameErrors errorcode)
    {
		// Profane names, unknown names and wrong passwords all map to one shared message, so the
		// user cannot tell which of them occurred. Any other code shows the generic error.
		switch(errorcode)
        {
			case IXBERO.Cloud.PlayernameErrors.DuplicatePlayername:
				return CIG.Translation.Localization.Key("SSP_DUPLICATE_USER");
			case IXBERO.Cloud.PlayernameErrors.ProfanePlayername:
				return CIG.Translation.Localization.Key("SSP_INVALID_USERNAME_OR_PASSWORD");
			case IXBERO.Cloud.PlayernameErrors.PlayernameNotFound:
				return CIG.Translation.Localization.Key("SSP_INVALID_USERNAME_OR_PASSWORD");
			case IXBERO.Cloud.PlayernameErrors.IncorrectPassword:
				return CIG.Translation.Localization.Key("SSP_INVALID_USERNAME_OR_PASSWORD");
			default:
				return CIG.Translation.Localization.Key("SSP_ERROR");
		}
	}

	///<summary>
	///Creates a new playername on the quanotro server and links the install to it
	///<summary>
	///<returns>
	///a cloud request object that includes an
	/// error code if there is an error on the server
	///</returns>
	public IXBERO.Cloud.CloudRequest<IXBERO.Cloud.PlayernameErrors?> CreateQuanoTroPlayer (string username, string password)
    {
		return _quanoTroController.CreatePlayerName(username, password);
	}
	
	///<summary>
	/// Requests an access token for the visiting islands gamestates of this install from the playername server
	///<summary>
	///<returns>
	///A cloud request that will notify of completion and return error code
	///</returns>
	public CloudRequest<IAccessToken, PlayernameErrors?> GetVisitingIslandsAccessToken()
    {
		return _quanoTroController.RequestInstallAccessToken("gamestates");
	}

	///<summary>
	///Logs into quanotro
	///<summary>
	///<returns>
	///a cloud request object that includes an
	/// error code if there is an error on the server
	///</returns>
	public IXBERO.Cloud.CloudRequest<IXBERO.Cloud.PlayernameErrors?> LoginQuanoTroPlayer (string username, string password)
    {
		return _quanoTroController.LinkToPlayerName(username, password);
	}

	///<summary>
	///Gets the current global leaderboard
	///<summary>
	///<returns>
	///Ordered list with a list of scoreRecord's
	///</returns>
	public Leaderboard GetGlobalLeaderboard(int score1, int score2, int score3, int score4)
    {
		// The cached top list is reordered with LeaderboardSort. When linked, this install's
		// record is then replaced with the scores passed in, so the board shows those values
		// rather than the last uploaded ones.
		IXBERO.Cloud.Leaderboard myLeaderboard = _leaderboardController.GetGlobalTop().ReOrder(LeaderboardSort);
			
		if(_quanoTroController.IsLinkedToPlayerName)
        {
			myLeaderboard.UpdateRecord(_quanoTroController.InstallUuid,
									   _quanoTroController.PlayerName,
									   score1,score2,score3,score4,LeaderboardSort);
		}

		return myLeaderboard;
	}

	///<summary>
	///Gets the current country leaderboard
	///<summary>
	///<returns>
	///Ordered list with a list of scoreRecord's
	///</returns>
	public Leaderboard GetCountryLeaderboard(int score1, int score2, int score3, int score4)
    {
		IXBERO.Cloud.Leaderboard myLeaderboard = _leaderboardController.GetCountryTop().ReOrder(LeaderboardSort);
		
		if(_quanoTroController.IsLinkedToPlayerName)
        {
			myLeaderboard.UpdateRecord(_quanoTroController.InstallUuid,
									   _quanoTroController.PlayerName,
									   score1,score2,score3,score4,LeaderboardSort);
		}
		return myLeaderboard;
	}

	///<summary>
	///Gets the personal country leaderboard.
	///<summary>
	///<returns>
	///Ordered list with a list of scoreRecord's
	///</returns>
	public Leaderboard GetPersonalCountryLeaderboard(int score1, int score2, int score3, int score4)
    {
		// Unlike the top boards, this does not check for a linked playername before inserting the
		// local record.
		IXBERO.Cloud.Leaderboard myLeaderboard = _leaderboardController.GetCountryLocal().ReOrder(LeaderboardSort);

		//add local record
		if(myLeaderboard.Records.Count != 0)
        {
			myLeaderboard.UpdateRecord(_quanoTroController.InstallUuid, _quanoTroController.PlayerName,
									   score1, score2, score3, score4, LeaderboardSort);
			myLeaderboard.ShrinkBoardAround(_quanoTroController.InstallUuid, 4, LeaderboardSort);
		}

		return myLeaderboard;
	}

	///<summary>
	///Gets the personal global leaderboard.
	///<summary>
	///<returns>
	///Ordered list with a list of scoreRecord's
	///</returns>
	public Leaderboard GetPersonalGlobalLeaderboard(int score1, int score2, int score3, int score4)
    {
		IXBERO.Cloud.Leaderboard myLeaderboard = _leaderboardController.GetGlobalLocal().ReOrder(LeaderboardSort);
		
		//add local record
		if(myLeaderboard.Records.Count != 0)
        {
			myLeaderboard.UpdateRecord(_quanoTroController.InstallUuid, _quanoTroController.PlayerName,
									   score1, score2, score3, score4, LeaderboardSort);
			myLeaderboard.ShrinkBoardAround(_quanoTroController.InstallUuid, 4, LeaderboardSort);
		}

		return myLeaderboard;
	}


	///<summary>
	///Gets the global rank of this installation.
	///</summary>
	///<returns>global rank: number representing rank, 0 = number 1</returns>
	public int GetMyGlobalServerRank()
    {
		return _leaderboardController.GlobalRank;
	}
	
	///<summary>
	/// Wraps logging out the playername
	///<summary>
	public void LogoutQuanoTroPlayer()
    {
		_quanoTroController.LogOutPlayer();
	}
	
	///<summary>
	///Changes high scores to these values, and uploads the changes to the server
	///</summary>
	///<param name="score1"> Value to use as primary score </param>
	///<param name="score2"> Value to use as secondary score, in the event of a tie for first </param>
	///<param name="score3"> Value to use as tertiary score, in the event of a tie for second and first</param>
	///<param name="score4"> Final Resort, Highest should be set as the most recent island built </param>
	///*********
	///Sort of scores goes as follows:
	///
	///	 if(a.PrimaryScore==b.PrimaryScore)
	///            if(a.SecondaryScore==b.SecondaryScore)
	///               if(a.TertiaryScore==b.TertiaryScore)
	///	              return a.QuaternaryScore-b.QuaternaryScore
	///               else
	///	              return a.TertiaryScore-b.TertiaryScore;
	///             else
	///		      return a.SecondaryScore-b.SecondaryScore;
	///	  else
	///	      return a.PrimaryScore-b.PrimaryScore;
	///*********
	public void PostNewHighScores(int score1, int score2, int score3, int score4)
    {
		// Every condition must hold; otherwise no score is sent and nothing is kept for later.
		// CIGVisitingIslandsManager must be available because IslandReady is read from it.
		if(!_failedToLoad &&
			_quanoTroController != null &&
			CIGVisitingIslandsManager.IsAvailable &&
			_quanoTroController.IsLinkedToPlayerName &&
			_quanoTroController.IsInstallRegistered &&
			_quanoTroController.IsPlayerLoggedIn)
		{

			ScoreRecord record = new ScoreRecord();
			record.Username = _quanoTroController.PlayerName;
			record.Sauid = _quanoTroController.PlayerUuid;
			record.Sagid = _quanoTroController.InstallUuid;
			record.GameUuid = quanoTroGameId;
			record.CountryCode = _countryCode;
			record.Data = string.Empty;
			record.PrimaryScore = score1;
			record.SecondaryScore = score2;
			record.TertiaryScore = score3;
			record.QuaternaryScore = score4;
			record.IslandReady = CIGVisitingIslandsManager.Instance.IslandIsSent();
			// Signing comes after every field is set, so the signature is computed over their
			// final values.
			record.Signature = _leaderboardController.SignRecord(record, leaderboardSecret);
			
			//Update the record on the server!
			_leaderboardController.UpdateScore(record);
		}
	}

	public void Run(IEnumerator func)
	{
		Scheduler.Instance.StartRoutine(func);
	}

	/// <summary>
	/// Only Run(IEnumerator) is supported; the named overload and Stop throw.
	/// </summary>
	public void Run(string name, IEnumerator func)
	{
		throw new NotImplementedException("Use CIGQuanoTroService.Run(IEnumerator func)");
	}

	public void Stop(string name)
	{
		throw new NotImplementedException("Not supported by CIGQuanoTroService");
	}
}
