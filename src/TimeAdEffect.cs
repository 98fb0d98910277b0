/*
 * Ad reward that runs the game at double speed while it is active. It sets time and animation
 * scale to 2.0 on start and resets them to 1.0 whenever the player leaves the game or visits
 * another island. It restores 2.0 on return, and on end it unhooks these events before resetting
 * the scale to normal.
 */
using CIG;
using IXBERO.Scheduling;

public class TimeAdEffect : AdEffect
{
    public const double TimeScaleIncreaseTo = 2.0;
    public const double AnimationTimeScaleMultiplier = 2.0;

    protected override void StartEffect()
    {
        Timing.Instance.SetGameScale(TimeScaleIncreaseTo, AnimationTimeScaleMultiplier);
        // These handlers stay attached only for the duration of the effect, so speed is paused and
        // restored around leaving and visiting.
        CIGAutoSaver.Instance.LeaveGame += OnLeaveGame;
        CIGAutoSaver.Instance.ReturnToGame += OnReturnToGame;
        CIGVisitingIslandsManager.Instance.StartVisitingIslandEvent += OnLeaveGame;
        CIGVisitingIslandsManager.Instance.StopVisitingIslandEvent += OnReturnToGame;
    }

    protected override void EndEffect()
    {
        // Unhooking comes before the reset, so a later return event cannot raise the scale again
        // after the effect ends.
        CIGAutoSaver.Instance.LeaveGame -= OnLeaveGame;
        CIGAutoSaver.Instance.ReturnToGame -= OnReturnToGame;
        CIGVisitingIslandsManager.Instance.StartVisitingIslandEvent -= OnLeaveGame;
        CIGVisitingIslandsManager.Instance.StopVisitingIslandEvent -= OnReturnToGame;
        // Normal speed is restored before the base class finishes ending the effect.
        Timing.Instance.SetGameScale(1.0, 1.0);
        base.EndEffect();
    }

    private void OnLeaveGame()
    {
        Timing.Instance.SetGameScale(1.0, 1.0);
    }

    private void OnReturnToGame()
    {
        Timing.Instance.SetGameScale(TimeScaleIncreaseTo, AnimationTimeScaleMultiplier);
    }
}
