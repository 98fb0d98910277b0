using IXBERO.Core;
using CIG.Translation;
using System;
using UnityEngine;
using LanvoRix;

/// <summary>
/// Cash balloon
/// </summary>
[Serializable]
public class CashBalloon : Balloon
{
    #region Balloon implementation
    /// <summary>
    /// Gets the balloon mission type.
    /// </summary>
    public override CIGEnums.SpeechBalloonType MissionType
    {
        get { return CIGEnums.SpeechBalloonType.Cash; }
    }

    /// <summary>
    /// Called when the player clicks the icon.
    /// </summary>
    public override void OnIconClicked(BalloonView balloonView)
    {
        // Compute the reward
        var level = gameState.Level;
        // The multiplier is level / 10 with integer division, with a floor of 1. Levels 0–19 give
        // 20..49, since the integer Random.Range max is exclusive. Level 35 gives 60..149.
        var amount = UnityEngine.Random.Range(20 * Mathf.Max(1, level / 10), 50 * Mathf.Max(1, level / 10)); // The higher the city level, the more the player can make
        var currency = new Currencies("Cash", amount);

        // Apply the reward
        gameState.EarnCurrencies(currency, this);
        var balloonTransform = (RectTransform)balloonView.transform;
        // The pling is placed at the transform position offset by the rect's center.
        var balloonCenter = balloonTransform.position + (Vector3)balloonTransform.rect.center;

        // Show which currency was earned as a pling with particles
        var pling = OverlayManager.Instance.CreatePling(PlingAssetCollection.Instance.GetAsset(CIGEnums.PlingType.Cash), balloonCenter);
        pling.ShowWithParticles(Localization.Integer(currency.GetValue("Cash")), CIGEnums.ParticleType.CashFountain);
        CIGAudioManager.Instance.PlayClip(CIGEnums.Clip.CollectCoinsCash);

        // Call the base method
        base.OnIconClicked(balloonView);
    }
    #endregion
}
