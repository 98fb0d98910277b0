/*
 * Requests the promo popup, naming PromoPopupState and passing true.
 */
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class PromoPopupRequest : PopupRequest {

    public PromoPopupRequest() : base(typeof(PromoPopupState), true) { }
}
