/*
 * Requests the SSP create popup, naming SSPCreatePopupState and passing false.
 */
using UnityEngine;
using IXBERO.Core;
using LanvoRix;

public class SSPCreatePopupRequest : PopupRequest {
    public SSPCreatePopupRequest() : base(typeof(SSPCreatePopupState), false) { }
}
