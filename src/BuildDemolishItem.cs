/*
 * Shows one row of a construction or demolition queue. SetBuilding binds a live building and
 * SetInfo binds a builder-manager entry, and each clears the other so FinishTime knows which
 * source to read. FillViews fills the name, sprite and time once, and while the row is enabled a
 * one-second repeat refreshes the remaining time. The cancel button is shown only for buildings;
 * it marks the row cancelled and asks the parent view, set through SetPopupView, to drop the
 * building.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using CIG.Translation;

using LanvoRix;

public class BuildDemolishItem : MonoBehaviour
{
	[SerializeField] private LocalizedText _timeLeft = null;
	[SerializeField] private Image _frontImage = null;
	[SerializeField] private LocalizedText _name = null;
	[SerializeField] private Button _cancelButton = null;

	private bool _demolishCancelled = false;
	
	private Building            _building;
	private BulldozerQueuePopupView 	_queueView;
	private CIGBuilderManager.BuildInfo	_info;
	
	
	protected void OnEnable()
	{
		InvokeRepeating("UpdateTimeleft", 1, 1);
	}
	
	protected void OnDisable()
	{
		CancelInvoke("UpdateTimeleft");
	}
	
	public void SetInfo(CIGBuilderManager.BuildInfo info)
	{
		_building = null;
		_info = info;
		Building building = info.prefab.GetComponent<Building>();
		_name.LocalizedString = building.LocalName;
		FillViews(building);
	}

	public void SetBuilding(Building building)
	{
		_building = building;
		_info = null;
		_name.LocalizedString = building.LocalName;
		_demolishCancelled = false;
		this.FillViews(building);
	}

	public void SetPopupView(BulldozerQueuePopupView parentView)
	{
		_queueView = parentView;
	}

	public void OnCancelClicked()
	{
		_demolishCancelled = true;
		_queueView.RemoveQueuedBuilding(_building);
	}

	protected void FillViews(Building building)
	{
		if(building == null || this == null)
		{
			return;
		}

		// The time plus 10000000 has eight integer digits for times from 0 up to 89999999 seconds,
		// so the names sort as text in time order. For example, 42.5 seconds on a building named
		// House gives "10000042.500:BuildDemolishItem:House".
		name = string.Format("{2}:{0}:{1}", GetType().Name, building.name, (FinishTime()+10000000).ToString("F3"));
		
		_frontImage.sprite = building.tile.spriteRenderer.sprite;
		
		UpdateTimeleft();

		_cancelButton.gameObject.SetActive(_info == null);
	}

	protected void UpdateTimeleft()
	{
		if(this != null && _timeLeft != null)
		{
			double secondsToConstruct = FinishTime();

			// Anything under a microsecond, negatives included, counts as done and shows no text.
			if(secondsToConstruct < 1e-6)
			{
				_timeLeft.LocalizedString = Localization.EmptyLocalizedString;
			}
			else
			{
				_timeLeft.LocalizedString = Localization.TimeSpan(TimeSpan.FromSeconds(secondsToConstruct), false);
			}
		}
	}

	protected double FinishTime()
	{
		// After a cancel this check fails and the method falls through to 0, so the timer text
		// goes empty.
		if(_building != null && !_demolishCancelled)
		{
			if(_building.State == BuildingState.Constructing)
			{
				return _building.ConstructionTimeLeft;
			}
			else if(_building.State == BuildingState.Demolishing)
			{
				return _building.DemolishTimeLeft;
			}
			else if(_building.State == BuildingState.WaitingForDemolishing)
			{
				return LanvoRix.IsometricIsland.Current.destroyer.GetTimeTillDestroyed(_building);
			}
			else if(_building is CIGBuilding)
			{
				return (_building as CIGBuilding).UpgradeTimeLeft;
			}
		}
		else if(_info != null)
		{
			if(_info.IsFinished)
			{
				return 0.0;
			}
			else
			{
				return _info.finishTime - IXBERO.Scheduling.Timing.time;
			}
		}
		
		return 0.0;
	}
}
