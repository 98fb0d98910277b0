using IXBERO.Core;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Advisor balloon
/// </summary>
[Serializable]
public class AdvisorBalloon : Balloon
{
    /// <summary>
    /// Holds the enum default until the first click, so advice of that default type is not offered
    /// before anything has been shown.
    /// </summary>
    CIGEnums.AdviceType _lastAdviceType;

    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Advisor; }
    }

    /// <summary>
    /// Gets whether this balloon can be spawned.
    /// </summary>
    public override bool IsAvailable
    {
        get
        {
            if (!base.IsAvailable)
                return false;

            // Don't show if the last advice type is the same
            CIGCityAdvisor.Instance.UpdateAdvise();
            // UpdateAdvise must run before the compare so AdviceType reflects the current city.
            // The same advice is not offered again until the advice type changes.
            return (CIGCityAdvisor.Instance.AdviceType != _lastAdviceType);
        }
    }

    /// <summary>
    /// Called when the player clicks the icon.
    /// </summary>
    public override void OnIconClicked(BalloonView balloonView)
    {
        // Call the base method
        base.OnIconClicked(balloonView);

        // Show the CIG Advisor's advise
        CIGCityAdvisor.Instance.Show();
        _lastAdviceType = CIGCityAdvisor.Instance.AdviceType;
    }
    #endregion
}
