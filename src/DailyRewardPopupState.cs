/*
 * Popup state for daily rewards. On open it passes the request's streak and day index to its view.
 * Its collect actions go through DailyRewardsManager, and the doubled collect waits for a rewarded
 * video.
 */
using IXBERO.Core;
using UnityEngine;
using YCoolSDK.Channel;

public class DailyRewardPopupState : PopupBaseState 
{
    public DailyRewardPopupState() {}

    public override void OpenPopup(PopupRequest request)
    {
        base.OpenPopup(request);

        // This cast throws if any other request type reaches this state. The matching request
        // names this state type in its base call.
        DailyRewardPopupRequest parsedRequest = (DailyRewardPopupRequest)request;
        ((DailyRewardPopupView)View).UpdateView(parsedRequest.Streak, parsedRequest.DayIndex);
    }

    public void Collect()
    {
        SingletonMonobehaviour<DailyRewardsManager>.Instance.Collect(); 
        ShowInterstitialAd(2);
    }
    public void ShowInterstitialAd(int node)
    {
        Debug.Log("call show interstital 2 state");
    }
    public void CollectDouble()
    {
        // OnDoubleRewardVideoWatched runs only through the video callback, so the doubled reward
        // depends on the SDK reporting success.
        YcoolSDKManager.instance.WatchVideoSuccess(OnDoubleRewardVideoWatched, 7);
        Utils.Log("双倍领取");
    }
    public void OnDoubleRewardVideoWatched()
    {
        SingletonMonobehaviour<DailyRewardsManager>.Instance.CollectX2();
        Utils.Log("获得双倍领取");
    }
}
