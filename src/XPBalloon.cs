using IXBERO.Core;
using CIG.Translation;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// XP balloon
/// </summary>
[Serializable]
public class XPBalloon : Balloon
{
    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.XP; }
    }

    /// <summary>
    /// Called when the player clicks the icon.
    /// </summary>
    public override void OnIconClicked(BalloonView balloonView)
    {
        // Compute the reward
        var level = gameState.Level;
        // Same scaling as the cash balloon: levels 0–19 give 2..4 XP, and level 35 gives 6..14.
        var amount = UnityEngine.Random.Range(2 * Mathf.Max(1, level / 10), 5 * Mathf.Max(1, level / 10)); // The higher the city level, the more the player can make
        var currency = new Currencies("XP", amount);

        // Apply the reward
        gameState.EarnCurrencies(currency, this);
        var balloonTransform = (RectTransform)balloonView.transform;
        var balloonCenter = balloonTransform.position + (Vector3)balloonTransform.rect.center;

        // Show which currency was earned as a pling
        var pling = OverlayManager.Instance.CreatePling(PlingAssetCollection.Instance.GetAsset(CIGEnums.PlingType.Xp), balloonCenter);
        // Unlike the cash reward, this is shown without particles.
        pling.Show(Localization.Integer(currency.GetValue("XP")));
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.CollectXP);

        // Call the base method
        base.OnIconClicked(balloonView);
    }
    #endregion
}
