/*
 * Requests the other-games popup, naming OtherGamesPopupState as its state.
 */
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

public class OtherGamesPopupRequest : PopupRequest {

    public OtherGamesPopupRequest() : base(typeof(OtherGamesPopupState), false) { }
}
