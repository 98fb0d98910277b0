/*
 * Ad reward that gives commercial buildings one extra collection while it runs and turns that off
 * when it ends.
 */
using CIG;
using UnityEngine;

public class ExtraCollectAdEffect : AdEffect
{
    public const int ExtraCollectTimes = 1;

    protected override void StartEffect()
    {
        CIGCommercialBuilding.EnableMultipleCollect(ExtraCollectTimes);
    }

    protected override void EndEffect()
    {
        // Multiple collect is switched off before the base class finishes ending the effect.
        CIGCommercialBuilding.DisableMultipleCollect();
        base.EndEffect();
    }
}
