/*
 * Popup state for listing other games; OnOtherGamesLoaded hands the loaded games array straight to
 * PopulateGrid.
 */
using IXBERO.Core;
using IXBERO.Promo;
using LanvoRix;
using UnityEngine;
using UnityEngine.UI;

public class OtherGamesPopupState : PopupBaseState
{
    [SerializeField]
    private QuanoTroGames _quanoTroGamesInstance;
	[SerializeField]
	private OtherGameItem _otherGameItemPrefab;
    [SerializeField]
    private Transform _scrollRectTransform;

    public override void Init()
    {

    }
    private void PopulateGrid(QuanoTroGame[] games)
    {
       
    }

    /// <summary>
    /// Callback for a finished games load; it passes the array on unchanged.
    /// </summary>
    private void OnOtherGamesLoaded(QuanoTroGame[] otherGames)
    {
        PopulateGrid(otherGames);
    }
}
