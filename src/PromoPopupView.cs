using IXBERO.Promo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// View of PromoPopupState: the promoted game's icon and a button to its store page.
/// </summary>
public class PromoPopupView : PopupBaseView
{
    [SerializeField]
    private RawImage _appIcon;

    public void SetQuanoTroGame(QuanoTroGame game)
    {
        _appIcon.texture = game != null ? game.AppIcon : null;
    }

    public void OnOpenInStoreClicked()
    {
        ((PromoPopupState)State).OpenPromoInStore();
        PopupState.ClosePopup();
    }
}
