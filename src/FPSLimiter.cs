using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Keeps the frame rate low to save battery, except while something (an open list, a camera pan)
/// asks for smooth animation. Requests are kept per requester, so pushing twice and popping once
/// ends a requester's request.
/// </summary>
public class FPSLimiter : SingletonMonobehaviour<FPSLimiter>
{
    [SerializeField]
    private int _limitedFrameRate = 30;
    [SerializeField]
    private int _unlimitedFrameRate = 60;

    private readonly HashSet<object> _unlimitedRequests = new HashSet<object>();

    protected override void Awake()
    {
        base.Awake();
        UpdateFrameRate();
    }

    public void PushUnlimitedFPSRequest(object requester)
    {
        _unlimitedRequests.Add(requester);
        UpdateFrameRate();
    }

    public void PopUnlimitedFPSRequest(object requester)
    {
        _unlimitedRequests.Remove(requester);
        UpdateFrameRate();
    }

    private void UpdateFrameRate()
    {
        Application.targetFrameRate = _unlimitedRequests.Count > 0 ? _unlimitedFrameRate : _limitedFrameRate;
    }
}
