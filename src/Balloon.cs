using System;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// A speech balloon the city shows over its island: IsAvailable says whether it fits the city now,
/// and tapping its view (OnIconClicked) gives its reward or shows advice whose button runs
/// PopupAction.
/// </summary>
[Serializable]
public abstract class Balloon : MonoBehaviour
{
    /// <summary>
    /// The island the balloon is shown on.
    /// </summary>
    public IsometricIsland island;

    public abstract CIGEnums.SpeechBalloonType MissionType { get; }

    /// <summary>
    /// Balloons appear only on a loaded island of the player's own.
    /// </summary>
    public virtual bool IsAvailable
    {
        get
        {
            CIGIslandsManager islandsManager = CIGIslandsManager.InstanceIfAvailable;
            return island != null && islandState != null && SingletonMonobehaviour<GameState>.IsAvailable
                && islandsManager != null && !islandsManager.VisitingIslandLoaded;
        }
    }

    protected CIGGameState gameState
    {
        get { return SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>(); }
    }

    protected IslandState islandState
    {
        get { return island != null ? island.GetComponent<IslandState>() : null; }
    }

    /// <summary>
    /// The tapped balloon goes away; subclasses add what it does.
    /// </summary>
    public virtual void OnIconClicked(BalloonView balloonView)
    {
        if (balloonView != null)
        {
            Destroy(balloonView.gameObject);
        }
    }

    /// <summary>
    /// Advice with a picture; its OK button runs PopupAction.
    /// </summary>
    protected void ShowPopup(string bodyKey, Sprite icon)
    {
        PopupManager.Instance.RequestPopup(new GenericPopupRequest(
            Localization.Key("feedback_title"),
            Localization.Key(bodyKey),
            Localization.Key("ok"),
            Localization.Key("not_now"),
            icon,
            PopupAction,
            null,
            null));
    }

    protected virtual void PopupAction()
    {
    }
}
