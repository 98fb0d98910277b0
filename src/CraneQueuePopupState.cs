/*
 * Opens the crane queue popup with the builder manager's build list ordered by finish time, offers
 * a jump to the shop, and sells a speedup of every build. The speedup runs behind a confirmation
 * popup and only finishes the builds once the gold spend reports success.
 */
using System.Collections.Generic;

using UnityEngine;

using CIG.Translation;

using LanvoRix;

public class CraneQueuePopupState : PopupBaseState
{
    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        List<CIGBuilderManager.BuildInfo> buildList = IXBERO.Core.SingletonMonobehaviour<CIGBuilderManager>.Instance.BuildList;
        // List.Sort reorders the returned list in place, earliest finish first.
        buildList.Sort(
            (a, b) => a.finishTime < b.finishTime
            ? -1
            : a.finishTime > b.finishTime
                ? 1
                : 0
        );

        ((CraneQueuePopupView)View).SetupView(buildList);
    }

    public void OpenShop()
    {
        // The shop request is made only inside the close callback, after this popup has closed.
        this.ClosePopup(() => {
            IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new ShopPopupRequest(CIGEnums.ShopMenuTabs.Residential, false));
        });
    }

    public void Speedup(Currencies cost)
    {
        // Show a popup warning that speedup will cost X amount
        IXBERO.Core.SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GenericPopupRequest(
            Localization.Key("speedup"),
            Localization.Format(Localization.Key("speedup_for"), CIGUtilities.LocalizedString(cost)),
            Localization.Key("ok"),
            Localization.Key("not_now"),
            null,
            () =>
            {
                ClosePopup();
                
                IXBERO.Core.SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().SpendCurrencies(cost, 0, (bool ok, Currencies spent) =>
                {
                    if (ok)
                    {
                        // Gold is rounded to whole units for the stats, so 7.4 records 7.
                        int goldSpent = Mathf.RoundToInt((float)cost.GetValue("Gold"));

                        IXBERO.Core.SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddSpeedupExecuted(0);
                        IXBERO.Core.SingletonMonobehaviour<GameStats>.InstanceAs<CIGGameStats>().AddGoldSpent_CraneQueue(goldSpent);

                        // Builds finish only in this success branch; a failed spend leaves the
                        // queue untouched.
                        IXBERO.Core.SingletonMonobehaviour<CIGBuilderManager>.Instance.SpeedupAll();
                    }
                });
            }, null, null,true, false
        ));
    }
}
