/*
 * Opens the quest popup on either its daily or its ongoing quest view, chosen by the request's
 * OpenDailyQuests flag.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using IXBERO.Core;

public class QuestPopupState : PopupBaseState {

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        // The request must be a QuestPopupRequest; any other type throws InvalidCastException
        // here.
        QuestPopupRequest questPopupRequest = (QuestPopupRequest)request;

        if (questPopupRequest.OpenDailyQuests)
        {
            ShowDailyQuests();
        }
        else
        {
            ShowOngoingQuests();
        }
    }

    private void ShowDailyQuests()
    {
        ((QuestPopupView)View).ShowDailyQuests();
    }

    private void ShowOngoingQuests()
    {
        ((QuestPopupView)View).ShowOngoingQuests();
    }
}
