/*
 * Records a building action with the player's XP balance at construction and converts it into a
 * tracking event, of the Google type only.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LanvoRix;

public class BuildingAction : LanvoRix.Tracking.IGameEvent
{
	#region Enumerators
	public enum Actions
	{
		Construction,
		Upgrade,
		Destroy,
		Activate
	}
	#endregion
	#region Properties
	public Actions Action {get; protected set;}
	public long CurrentXP {get; protected set;}
	public string BuildingKey{get;protected set;}
	#endregion

	#region Constructors
	public BuildingAction(Actions action, string buildingKey)
	{
		this.Action = action;
		this.BuildingKey = buildingKey;
		// A balance outside the long range makes the cast throw; that is logged and stored as
		// long.MaxValue.
		decimal temp = IXBERO.Core.SingletonMonobehaviour<LanvoRix.GameState>.InstanceAs<CIGGameState>().Balance.GetValue ("XP");
		try
		{
			this.CurrentXP = (long)temp;
		}
		catch(OverflowException oExc)
		{
			Debug.LogError(string.Format("Overflow exception casting decimal '{0}' to long: {1}", temp, oExc.Message));
			this.CurrentXP = long.MaxValue;
		}
	}
	
	public LanvoRix.Tracking.ITrackingEvent Convert(LanvoRix.Tracking.ITrackingEvent type)	
	{
		// The argument only picks the output format; its contents go unused, and any other event
		// type gets null.
		if (type is LanvoRix.Tracking.GoogleEvent)
		{
			return new LanvoRix.Tracking.GoogleEvent("Building events", this.Action.ToString(), this.BuildingKey, CurrentXP);
		}

		return null;
	}
	
	public List<LanvoRix.Tracking.ITrackingEvent> ConvertToMany(LanvoRix.Tracking.ITrackingEvent type)
	{
		return null;
	}
	
	#endregion
}
