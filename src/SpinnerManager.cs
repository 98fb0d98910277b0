using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Shows the loading spinner while anyone asks for it. Each requester counts once, so a second
/// push or a pop without a push changes nothing.
/// </summary>
public class SpinnerManager : SingletonMonobehaviour<SpinnerManager>
{
    [SerializeField]
    private GameObject _spinner;

    private readonly HashSet<object> _requesters = new HashSet<object>();

    public void PushSpinnerRequest(object requester)
    {
        _requesters.Add(requester);
        UpdateSpinner();
    }

    public void PopSpinnerRequest(object requester)
    {
        _requesters.Remove(requester);
        UpdateSpinner();
    }

    private void UpdateSpinner()
    {
        if (_spinner != null)
        {
            _spinner.SetActive(_requesters.Count > 0);
        }
    }
}
