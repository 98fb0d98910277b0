/*
 * Popup requests that name the popup state to open and carry the data that state needs.
 */
using UnityEngine;
using IXBERO.Core;
using CIG.Translation;
using LanvoRix;

public class BuildingSpeedupPopupRequest : PopupRequest
{
    public CIGBuilding Building { get; private set; }

    /// <summary>
    /// The popup is valid only while its building can still be sped up; this is checked each time
    /// the property is read.
    /// </summary>
    public override bool IsValid
    {
        get { return Building.CanSpeedup; }
    }

    public BuildingSpeedupPopupRequest(CIGBuilding building)
        : base(typeof(BuildingSpeedupPopupState), true)
    {
        Building = building;
    }
}

/// <summary>
/// Build confirm popup request.
/// </summary>
public class BuildConfirmPopupRequest : PopupRequest
{
    #region public fields and properties

    public GameObject BuildingPrefab { get; private set; }
    public bool IsMoving { get; private set; }

    #endregion

    /// <summary>
    /// Keeps the prefab to build and whether an existing building is being moved.
    /// </summary>
    public BuildConfirmPopupRequest(GameObject buildingPrefab, bool isMoving)
        : base(typeof(BuildConfirmPopupState), true)
    {
        BuildingPrefab = buildingPrefab;
        IsMoving = isMoving;
    }
}
