using System;
using CIG.Translation;
using IXBERO.Core;
using IXBERO.Scheduling;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar with the time left, above a building that is being upgraded. It fills up as the
/// game clock (Timing.time) nears the end time.
/// </summary>
public class OverlayProgress : MonoBehaviour
{
    [SerializeField]
    private Slider _progressBar;
    [SerializeField]
    private LocalizedText _timeLeftLabel;

    private double _endTime;
    private int _duration;

    public static OverlayProgress Create(GameObject target)
    {
        OverlayManager overlayManager = SingletonMonobehaviour<OverlayManager>.Instance;
        return overlayManager.CreateOverlay<OverlayProgress>(target, overlayManager.ProgressPrefab);
    }

    /// <summary>
    /// endTime is on the Timing.time clock; duration is the whole wait in seconds.
    /// </summary>
    public void Initialize(double endTime, int duration)
    {
        _endTime = endTime;
        _duration = duration;
        UpdateProgress();
    }

    private void Update()
    {
        UpdateProgress();
    }

    private void UpdateProgress()
    {
        double left = Math.Max(0d, _endTime - Timing.time);
        _progressBar.value = _duration > 0 ? (float)(1d - Math.Min(1d, left / _duration)) : 1f;
        _timeLeftLabel.LocalizedString = Localization.TimeSpan(TimeSpan.FromSeconds(Math.Ceiling(left)), false);
    }
}
