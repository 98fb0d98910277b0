using System;
using CIG.Translation;
using UnityEngine;

/// <summary>
/// A countdown on a HUD icon (a sale or the starter deals) to a UTC end time, refreshed every
/// second. Its parent is the whole icon, shown or hidden with UpdateState.
/// </summary>
public class HUDTimer : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _timeLabel;

    private DateTime _endDateTime = DateTime.MaxValue;

    private void OnEnable()
    {
        InvokeRepeating("UpdateLabel", 0f, 1f);
    }

    private void OnDisable()
    {
        CancelInvoke("UpdateLabel");
    }

    public void SetEndDateTime(DateTime endDateTime)
    {
        _endDateTime = endDateTime;
        UpdateLabel();
    }

    public void UpdateState(bool visible)
    {
        transform.parent.gameObject.SetActive(visible);
    }

    private void UpdateLabel()
    {
        TimeSpan left = _endDateTime - DateTime.UtcNow;
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }
        _timeLabel.LocalizedString = _endDateTime == DateTime.MaxValue ? Localization.EmptyLocalizedString : Localization.TimeSpan(left, false);
    }
}
