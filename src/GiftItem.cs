using System;
using CIG.Translation;
using IXBERO.Cloud;
using UnityEngine;

/// <summary>
/// One gift in the gifts popup: who sent what, with a button to claim it.
/// </summary>
public class GiftItem : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _label;

    private IGift _gift;
    private Action<IGift> _onClaim;

    public void Init(IGift gift, Action<IGift> onClaim)
    {
        _gift = gift;
        _onClaim = onClaim;
        _label.LocalizedString = Localization.Format(Localization.Key("gift_from"), Localization.Literal(gift.SenderName), Localization.Integer(gift.Amount), Localization.Literal(gift.Type));
    }

    public void OnClaimClicked()
    {
        if (_onClaim != null)
        {
            _onClaim(_gift);
        }
    }
}
