/*
 * Connects a Unity game to a channel SDK for payments, ad nodes and analytics, and to an IAPStore
 * for in-app purchase handling, through one persistent singleton. Start creates the ChannelClient
 * and hooks its purchase events; a coroutine then creates the banner, full-screen and rewarded ad
 * clients one at a time, 0.2 seconds apart. Update counts play time and runs several countdowns
 * that drive milestone events, a timed rewarded-video popup and automatic full-screen ads. Both
 * payment paths end in ShowPurchaseSuccessPopup, whose popup action hands the product to a
 * consumer and marks the purchase consumed. Reward callbacks share one field, so each
 * WatchVideoSuccess call replaces any callback still waiting.
 */
using CIG;
using CIG.Extensions;
using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using YCoolSDK.Channel;
using YCoolSDK.ChannelAds.Common;
using YCoolSDK.ChannelSDK.Common;

public class YcoolSDKManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the most recent instance. Update and the timed reward popup route their
    /// calls through it.
    /// </summary>
    public static YcoolSDKManager instance;
    /// <summary>
    /// Null until Init runs from Start. CheckPay and the private Pay test for null; OnExit,
    /// SetToutiaoRegister, TrackEvent and PostEvent use it directly.
    /// </summary>
    public ChannelClient channelClient;
    /// <summary>
    /// Holds the action to run after the next reward. RewardVideoCallbackRoutine invokes it and
    /// then clears it, and a non-success RewardVideoCallback clears it at once.
    /// </summary>
    public Action rewardVideoWatchSuccessCallback;
    private ChannelAdsClient gold50RewardVideo;
    private ChannelAdsClient cash200wRewardVideo;
    /// <summary>
    /// Seconds of play, accumulated from Time.deltaTime in Update and compared against the 5 to 60
    /// minute milestones.
    /// </summary>
    private float runTime;
    public Action paySuccessCallback;
    private ChannelAdsClient banner;
    /// <summary>
    /// Each milestone flag lets its analytics event fire only once per run.
    /// </summary>
    private bool is5Min;
    private bool is10Min;
    private bool is20Min;
    private bool is30Min;
    private bool is60Min;
    private ChannelAdsClient fullVideoPople;
    private ChannelAdsClient fullVideoMap;
    private ChannelAdsClient fullVideoLvlUp;
    /// <summary>
    /// Keyed by store product ID, for example "quameza.pp1.gold.700". ProcessResult grants only
    /// products found here.
    /// </summary>
    public Dictionary<string, QUAMEZAStoreProduct> productList = new Dictionary<string, QUAMEZAStoreProduct>();
    private ChannelAdsClient notEnoughGoldRewardVideo;
    private ChannelAdsClient externLandRewardVideo;
    private ChannelAdsClient levelUpRewardVideo;
    private ChannelAdsClient doubleQuestRewardVideo;

    /// <summary>
    /// Seconds TryConsumingPurchases waits before retrying while another popup is showing. Awake
    /// also uses it as the starting value of BuildingDoubleReward.
    /// </summary>
    private const float CONSUMPTION_RETRYTIME = 60f;
    private IAPStore<QUAMEZAStoreProduct> _store;
    /// <summary>
    /// Non-null while a purchase is in progress. It holds the loading popup and blocks a second
    /// InitiatePurchase until a success, failure or deferred event clears it.
    /// </summary>
    private PopupRequest _purchasePopupRequest;
    private Action _purchaseCollectedCallback;
    /// <summary>
    /// mPurchase and mAction are overwritten by every ShowPurchaseSuccessPopup call; each popup is
    /// still given the action built for its own purchase.
    /// </summary>
    private Purchase<QUAMEZAStoreProduct> mPurchase;
    private Action mAction;
    /// <summary>
    /// Countdown in seconds to the timed reward popup. It pauses while _isShowPopup is true and is
    /// reset to 330 when it fires.
    /// </summary>
    public float _showRewardPopupTime = 300;
    /// <summary>
    /// Countdown in seconds to the next automatic full-screen ad. It is reset to 60, 120 or 240
    /// depending on _control.
    /// </summary>
    public float _showVideoTime = 120;


    /// <summary>
    /// Runs before Start, so instance exists before Init and the ad coroutine need it.
    /// DontDestroyOnLoad keeps the SDK hooks, timers and callbacks alive across scene loads.
    /// </summary>
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
        Debug.logger.logEnabled = true;
        // Starts the BuildingDoubleReward countdown at 60 seconds.
        BuildingDoubleReward = CONSUMPTION_RETRYTIME;
    }
    void Start()
    {
        // Init runs here, after Awake, so any call through instance made before Start finds
        // channelClient still null.
        _bannerAllowed = true;
        Init();
    }

    //主动查询订单，需要在SDK初始化完成后调用
    public void CheckPay()
    {
        // Does nothing before Init has created the client. Unfulfilled orders it finds come back
        // through OnResumePurchase into CheckPaySuccess.
        if (channelClient != null)
        {
            channelClient.CheckPay();
        }
    }

    //商品支付
    public void Pay(string productID)
    {
        Utils.Log("YcoolSDKManager Pay:" + productID);
        // Maps each store product ID to the channel's four arguments. An unlisted ID starts no
        // payment. The third argument is the short form, such as "700", that ProcessResult maps
        // back to the store ID.
        if (productID == "quameza.pp1.gold.100")
        {
            Pay("70534163", "100_gold", "100", "100");
        }
        if (productID == "quameza.pp1.gold.700")
        {
            Pay("70865598", "700_gold", "700", "600");
        }
        if (productID == "quameza.pp1.gold.2500")
        {
            Pay("70470647", "2500_gold", "2500", "1800");
        }
        if (productID == "quameza.pp1.gold.16000")
        {
            Pay("70826114", "16000_gold", "16000", "9800");
        }
    }

    //支付成功，会返回在控制台配置的商品ID
    private void PaySuccess(string productID)
    {
        // ProcessResult accepts both the short IDs passed as description to Pay and full store
        // IDs.
        ProcessResult(productID);
    }

    //查询到用户存在未发货订单，需要发货的商品ID
    private void CheckPaySuccess(string productID)
    {
        // Orders found by CheckPay are granted through the same path as fresh purchases.
        ProcessResult(productID);
    }

    //退出SDK，一般用于CP在自己游戏获取退出按退出SDK
    public void OnExit()
    {
        // Uses channelClient without a null check, so Init must have run first.
        channelClient.OnExit();
    }
    /// <summary>
    /// 请求插播广告节点
    /// </summary>
	private void RequestBanner()
    {
        Utils.Log("RequestBanner:");
        // Captured by the handlers below, so each log line names its node.
        string nodeIndex = "1";
        banner = new ChannelAdsClient();
        banner.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载广告成功:" + nodeIndex);
        };
        banner.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        banner.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("插播广告", "展示");
            TrackEvent("Banner", "Show");
        };
        banner.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭节点广告:" + nodeIndex);
        };
        // Of all the ad clients, only the banner is loaded right after creation. The others are
        // only created with CreateChannelAds before their Show call.
        banner.CreateChannelAds(nodeIndex);
        banner.LoadChannelAds();
    }

    /// <summary>
    /// 支付
    /// </summary>
    /// <param name="productID">商品ID</param>
    /// <param name="name">商品名称</param>
    /// <param name="description">上传商品ID</param>
    /// <param name="price">商品价格</param>
    private void Pay(string productID, string name, string description, string price)
    {
        // Without an initialized client the purchase is only logged and dropped. No popup or
        // callback tells the caller.
        if (channelClient != null)
        {
            channelClient.InitiatePurchase(new ProductInfo(productID, name, description, price));
        }
        else
        {
            Utils.Log("购买商品失败：支付SDK未初始化 " + productID);

        }
    }

    /// <summary>
    /// 请求一个激励视频
    /// </summary>
    /// <returns></returns>
    private IEnumerator LoadRewardVideo()
    {
        // Creates the ad clients one at a time, 0.2 seconds apart, so about 2.2 seconds pass
        // before node 11 exists. Each client field stays null until its step runs.
        yield return new WaitForSeconds(0.2f);
        RequestBanner();
        yield return new WaitForSeconds(0.2f);
        RequestFullVideoMap();
        yield return new WaitForSeconds(0.2f);
        RequestFullVideoLvlUp();
        yield return new WaitForSeconds(0.2f);
        RequestFullVideoPople();
        yield return new WaitForSeconds(0.2f);
        // gold50RewardVideo is the fifth client created, and ShowRewardVideo uses it as its only
        // readiness check.
        RequestGold50RewardVideo();
        yield return new WaitForSeconds(0.2f);
        RequestCash200wRewardVideo();
        yield return new WaitForSeconds(0.2f);
        RequestNotEnoughRewardVdieo();
        yield return new WaitForSeconds(0.2f);
        RequestLevelUpRewardVideo();
        yield return new WaitForSeconds(0.2f);
        RequestQuestDoubleRewardVideo();
        yield return new WaitForSeconds(0.2f);
        RequestExternLandRewardVideo();
        yield return new WaitForSeconds(0.2f);
        RequestTimeVideo5();
    }

    private void RequestGold50RewardVideo()
    {
        // Node "2" matches case 2 in ShowRewardVideo. The other Request methods pair their node
        // strings with the switch cases in the same way.
        string nodeIndex = "2";
        gold50RewardVideo = new ChannelAdsClient();
        gold50RewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        gold50RewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        gold50RewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "免费黄金-展示");
            TrackEvent("RewardVideo", "show_success_free_gold");
        };
        gold50RewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        // OnAdRewarded is the only handler that runs the stored reward callback. Closing the ad or
        // failing to load it leaves the callback in place until the next WatchVideoSuccess
        // replaces it.
        gold50RewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "免费黄金-获得奖励");
            TrackEvent("RewardVideo", "get_free_gold");
        };
        gold50RewardVideo.CreateChannelAds(nodeIndex);
    }

    private void RequestCash200wRewardVideo()
    {
        string nodeIndex = "3";
        cash200wRewardVideo = new ChannelAdsClient();
        cash200wRewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        cash200wRewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        cash200wRewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "免费现金-展示");
            TrackEvent("RewardVideo", "show_success_free_cash");
        };
        cash200wRewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        cash200wRewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "免费现金-获得奖励");
            TrackEvent("RewardVideo", "get_free_cash");
        };
        cash200wRewardVideo.CreateChannelAds(nodeIndex);
    }

    private void RequestNotEnoughRewardVdieo()
    {
        string nodeIndex = "4";
        notEnoughGoldRewardVideo = new ChannelAdsClient();
        notEnoughGoldRewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        notEnoughGoldRewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        notEnoughGoldRewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "金币不足-展示");
            TrackEvent("RewardVideo", "show_success_gold_not_enough");
        };
        notEnoughGoldRewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        notEnoughGoldRewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "金币不足-获得奖励");
            TrackEvent("RewardVideo", "get_gold_not_enough");
        };
        notEnoughGoldRewardVideo.CreateChannelAds(nodeIndex);
    }

    /*
     * 激励视频回调
     * 
     */

    private void RewardVideoCallback(bool isSuccess)
    {
        // Success with a stored callback runs it through a coroutine; any other case clears the
        // field, so a false call cancels a pending reward. Every caller in this class passes true.
        if (isSuccess && rewardVideoWatchSuccessCallback != null)
        {
            StartCoroutine(RewardVideoCallbackRoutine());
        }
        else
        {
            rewardVideoWatchSuccessCallback = null;
        }

    }

    /// <summary>
    /// Forwards directly, so channelClient must already exist.
    /// </summary>
    public void SetToutiaoRegister()
    {
        channelClient.SetToutiaoRegister();
    }

    public void TrackEvent(string event_name, string event_type)
    {
        // Forwards to the three tracking calls only when event_name equals "A"; every other name
        // does nothing.
        if (event_name == "A")
        {
            channelClient.TrackEventReyun(event_name, event_type);
            channelClient.TrackEventUMeng(event_name, event_type);
            channelClient.TrackEventTouTiao(event_name, event_type);
        }
    }

    public void PostEvent(string event_name, string event_type)
    {
        // Uses the same "A" gate as TrackEvent, here for the single TrackEventYcool call.
        if (event_name == "A")
        {
            channelClient.TrackEventYcool(event_name, event_type);
        }
    }

    private void RequestFullVideoPople()
    {
        // Nodes 8 to 10 are full-screen ads with no OnAdRewarded handler. WatchFullVideo shows
        // them, not ShowRewardVideo.
        string nodeIndex = "8";
        fullVideoPople = new ChannelAdsClient();
        fullVideoPople.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        fullVideoPople.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        fullVideoPople.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("视频广告", "车辆和路人-展示");
            TrackEvent("FullVideo", "show_success_car_or_pepole");
        };
        fullVideoPople.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        fullVideoPople.CreateChannelAds(nodeIndex);
    }

    private void RequestFullVideoMap()
    {
        string nodeIndex = "9";
        fullVideoMap = new ChannelAdsClient();
        fullVideoMap.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        fullVideoMap.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        fullVideoMap.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("视频广告", "世界地图-展示");
            TrackEvent("FullVideo", "show_success_world_map");
        };
        fullVideoMap.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        fullVideoMap.CreateChannelAds(nodeIndex);
    }

    private void RequestFullVideoLvlUp()
    {
        string nodeIndex = "10";
        fullVideoLvlUp = new ChannelAdsClient();
        fullVideoLvlUp.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        fullVideoLvlUp.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        fullVideoLvlUp.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("视频广告", "等级提升-展示");
            TrackEvent("FullVideo", "show_success_level_up");
        };
        fullVideoLvlUp.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        fullVideoLvlUp.CreateChannelAds(nodeIndex);
    }


    /// <summary>
    /// While true, Update pauses the reward popup countdown and skips the popup.
    /// </summary>
    public bool _isShowPopup = false;
    public void WatchFullVideo(int nodeIndex)
    {
        Debug.Log("播放全屏广告:" + nodeIndex);
        // fullVideoPople is the first full-screen client assigned in this method's checks.
        // Returning here also skips the _showVideoTime reset below.
        if (fullVideoPople == null)
        {
            return;
        }

        #region 
        // Restarts the automatic full-screen countdown on every call. This is what keeps Update
        // from calling again every frame once _showVideoTime reaches zero. Example: _control 3
        // gives 240 seconds.
        if (_control == 1)
        {
            _showVideoTime = 60;
        }
        else if (_control == 3)
        {
            _showVideoTime = 240;
        }
        else
        {
            _showVideoTime = 120;
        }
        #endregion
        switch (nodeIndex)
        {
            case 8:
                // Node 8 is shown only from level 4.
                if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level >= 4)
                {
                    //播放视频
                    fullVideoPople.ShowChannelAds();
                }
                else
                {
                    Utils.Log("未达到等级");
                }
                break;
            case 9:
                // The first node-9 request only sets isMap, so the map ad can first appear on the
                // second request. It then needs level 5 or higher and an expired fullVideoMapTime,
                // and showing it starts a 60-second cooldown.
                if (!isMap)
                {
                    Utils.Log("第一次 全屏9");
                    isMap = true;
                }
                else if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level >= 5 && fullVideoMapTime <= 0)
                {
                    //播放视频
                    fullVideoMapTime = 60;
                    fullVideoMap.ShowChannelAds();
                }
                else
                {
                    Utils.Log("未达到等级");
                }
                break;
            // Node 10 has no level or cooldown check here. Update calls it only from level 3.
            case 10:
                //播放视频
                fullVideoLvlUp.ShowChannelAds();
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Once set, it stays true for the rest of the run.
    /// </summary>
    public bool isMap = false;


    /// <summary>
    /// 显示banner
    /// </summary>
    public void ShowBanner()
    {
        Debug.Log("播放Banner广告");
        // Needs both an existing banner and _bannerAllowed. DestroyBanner(false) clears the flag.
        if (banner != null && _bannerAllowed)
            banner.ShowChannelAds();
    }

    /// <summary>
    /// 隐藏banner
    /// </summary>
    public void DestroyBanner()
    {
        Debug.Log("隐藏banner广告");
        // Hides the banner rather than destroying it, so the same client can be shown again.
        if (banner != null)
            banner.HideChannelAds();
    }

    /// <summary>
    /// 初始化SDK
    /// </summary>
    private void Init()
    {
        channelClient = new ChannelClient();
        // The store client is initialized and the event handlers are attached before the ad
        // coroutine starts.
        channelClient.InitStoreClient();
        channelClient.OnInitializeFailed += (object sender, PurchaseResultEventArgs args) =>
        {
            Utils.Log("初始化支付SDK失败：" + args.Message);
        };

        //购买成功时调用
        channelClient.OnPurchaseSuccess += (object sender, PurchaseResultEventArgs args) =>
        {
            // args.Message carries the product ID handed to PaySuccess.
            Utils.Log("购买商品成功：" + args.Message);
            //商品发货
            PaySuccess(args.Message);
        };

        //购买失败时调用
        channelClient.OnPurchaseFailed += (object sender, PurchaseResultEventArgs args) =>
        {
            Utils.Log("购买商品失败：" + args.Message);
        };

        //查询漏单时调用
        channelClient.OnResumePurchase += (object sender, PurchaseResultEventArgs args) =>
        {
            // Resumed orders reuse the success path through CheckPaySuccess.
            Utils.Log("检查漏单ID：" + args.Message);
            //漏单商品发货
            CheckPaySuccess(args.Message);
        };
        // Ad clients appear over the next seconds. Until then, ShowRewardVideo and WatchFullVideo
        // see null fields.
        StartCoroutine(LoadRewardVideo());


        // Reads an int from the client by method name. 1 gives 60 seconds, 3 gives 240 and any
        // other value 120; WatchFullVideo and ShowRewardVideo repeat the same mapping.
        _control = channelClient.Call<int>("getJinKeControlNumber");
        Utils.Log("当前控制:" + _control);
        if (_control == 1)
        {
            _showVideoTime = 60;
        }
        else if (_control == 3)
        {
            _showVideoTime = 240;
        }
        else
        {
            _showVideoTime = 120;
        }
    }

    private void RequestExternLandRewardVideo()
    {
        string nodeIndex = "5";
        externLandRewardVideo = new ChannelAdsClient();
        externLandRewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        externLandRewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        externLandRewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "扩建地块-展示");
            TrackEvent("RewardVideo", "show_success_extern_land");
        };
        externLandRewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        externLandRewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "扩建地块-获得奖励");
            TrackEvent("RewardVideo", "get_extern_land");
            // Also reports the current island from CIGIslandsManager, so that singleton must exist
            // when the reward arrives.
            PostEvent("扩建地块", "岛屿_" + SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland + "_扩建地块");
            TrackEvent("RewardVideo", ("Island_" + SingletonMonobehaviour<CIGIslandsManager>.Instance.CurrentIsland + "_extern_land"));
        };
        externLandRewardVideo.CreateChannelAds(nodeIndex);
    }

    private void RequestLevelUpRewardVideo()
    {
        string nodeIndex = "6";
        levelUpRewardVideo = new ChannelAdsClient();
        levelUpRewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        levelUpRewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        levelUpRewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "等级三倍奖励-展示");
            TrackEvent("RewardVideo", "show_success_level_up_three_reward");
        };
        levelUpRewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        levelUpRewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "等级三倍奖励-获得奖励");
            TrackEvent("RewardVideo", "get_level_up_three_reward");
        };
        levelUpRewardVideo.CreateChannelAds(nodeIndex);
    }

    private void RequestQuestDoubleRewardVideo()
    {
        string nodeIndex = "7";
        doubleQuestRewardVideo = new ChannelAdsClient();
        doubleQuestRewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        doubleQuestRewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        doubleQuestRewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "任务和成就-展示");
            TrackEvent("WatchRewardVideo", "show_success_quest_double");
        };
        doubleQuestRewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        doubleQuestRewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "任务和成就-获得奖励");
            TrackEvent("RewardVideo", "get_quest_double");
        };
        doubleQuestRewardVideo.CreateChannelAds(nodeIndex);
    }


    public void WatchVideoSuccess(Action onSuccess, int nodeIndex)
    {
        // Replaces any pending callback before showing. onSuccess runs about 0.1 seconds after the
        // ad reports a reward, or right away, after the same delay, while gold50RewardVideo is
        // still null.
        rewardVideoWatchSuccessCallback = onSuccess;
        ShowRewardVideo(nodeIndex);

    }
    /// <summary>
    /// Lets ShowBanner() be switched off from outside through DestroyBanner(false) or
    /// ShowBanner(false).
    /// </summary>
    private bool _bannerAllowed = true;
    /// <summary>
    /// Set once by Init from the channel client. It picks the _showVideoTime value.
    /// </summary>
    public int _control;
    private void ShowRewardVideo(int nodeIndex)
    {
        Debug.Log("播放激励广告:" + nodeIndex);

        #region 
        if (_control == 1)
        {
            _showVideoTime = 60;
        }
        else if (_control == 3)
        {
            _showVideoTime = 240;
        }
        else
        {
            _showVideoTime = 120;
        }
        #endregion

        // gold50RewardVideo stays null until the fifth step of LoadRewardVideo, and during that
        // window the reward is granted without any ad.
        if (gold50RewardVideo == null)
        {
            RewardVideoCallback(true);
            return;
        }
        // Unknown node numbers show nothing and leave the callback stored.
        switch (nodeIndex)
        {
            case 2:
                gold50RewardVideo.ShowChannelAds();
                break;
            case 3:
                cash200wRewardVideo.ShowChannelAds();
                break;
            case 4:
                notEnoughGoldRewardVideo.ShowChannelAds();
                break;
            case 5:
                externLandRewardVideo.ShowChannelAds();
                break;
            case 6:
                levelUpRewardVideo.ShowChannelAds();
                break;
            case 7:
                doubleQuestRewardVideo.ShowChannelAds();
                break;
            case 11:
                Time5RewardVideo.ShowChannelAds();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Cooldown for node 9. It starts at zero, so the first permitted map ad is not delayed.
    /// </summary>
    private float fullVideoMapTime;
    /// <summary>
    /// Public countdown that Update lowers until it drops below zero, after which it stays there.
    /// </summary>
    public float BuildingDoubleReward;

    void Update()
    {
        // Every timer uses Time.deltaTime, which is scaled time, so they slow down or stop with
        // Time.timeScale.
        runTime += Time.deltaTime;
        if (!_isShowPopup)
            _showRewardPopupTime -= Time.deltaTime;
        _showVideoTime -= Time.deltaTime;
        fullVideoMapTime -= Time.deltaTime;
        // Stops just below zero. For example, 0.01 minus a 0.02 frame leaves -0.01, and the value
        // never decreases again.
        if (BuildingDoubleReward >= 0){
            BuildingDoubleReward -= Time.deltaTime;
        }
        // Milestones are checked in rising order and each returns early. At most one fires per
        // frame, and the popup and video checks below are skipped for that frame; the 60-minute
        // branch does not return.
        if (runTime >= 5 * 60 && !is5Min)
        {
            //5分钟的激活数据
            is5Min = true;
            instance.PostEvent("玩家活跃", "在线5分钟");
            instance.TrackEvent("Player_Info", "OnLineTime_" + 5);
            return;
        }
        else if (runTime >= 10 * 60 && !is10Min)
        {
            is10Min = true;
            instance.PostEvent("玩家活跃", "在线10分钟");
            instance.TrackEvent("Player_Info", "OnLineTime_" + 10);
            return;
        }
        else if (runTime >= 20 * 60 && !is20Min)
        {
            is20Min = true;
            instance.PostEvent("玩家活跃", "在线20分钟");
            instance.TrackEvent("Player_Info", "OnLineTime_" + 20);
            return;
        }
        else if (runTime >= 30 * 60 && !is30Min)
        {
            is30Min = true;
            instance.PostEvent("玩家活跃", "在线30分钟");
            instance.TrackEvent("Player_Info", "OnLineTime_" + 30);
            return;
        }
        else if (runTime >= 60 * 60 && !is60Min)
        {
            is60Min = true;
            instance.PostEvent("玩家活跃", "在线60分钟");
            instance.TrackEvent("Player_Info", "OnLineTime_" + 60);
        }
        // Reset to 330 seconds whether or not the level allows the popup, so a player below level
        // 4 is checked again 330 seconds later.
        if (_showRewardPopupTime <= 0 && !_isShowPopup)
        {
            _showRewardPopupTime = 5*60+30;
            if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level >= 4)
            {
                // Accepting runs rewarded node 11 and grants 40 gold through AddGold once the
                // reward arrives.
                SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GenericPopupRequest(CIG.Translation.Localization.Key("喜迎财神"), CIG.Translation.Localization.Key("众人同碰杯,喜把财神迎.\n财神降临城市,获得40金币"), CIG.Translation.Localization.Key("赢财神"), CIG.Translation.Localization.Key("不理他"), null, () =>
                {
                    instance.WatchVideoSuccess(() =>
                    {
                        instance.AddGold(40);
                    }, 11);
                }, null, null, true, false));
            }
        }
        // Checked every frame. Below level 3 WatchFullVideo is not called and nothing resets the
        // countdown, so the check repeats each frame until the level is reached.
        if (_showVideoTime <= 0)
        {
            if (SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().Level >= 3)
                WatchFullVideo(10);
        }
    }

    private void ProcessResult(string productID)
    {
        // Example: "2500" becomes "quameza.pp1.gold.2500". Any other value is looked up unchanged,
        // and products missing from productList are dropped without a log.
        if (productID == "100")
        {
            productID = "quameza.pp1.gold.100";

        }
        else if (productID == "700")
        {
            productID = "quameza.pp1.gold.700";
        }
        else if (productID == "2500")
        {
            productID = "quameza.pp1.gold.2500";
        }
        else if (productID == "16000")
        {
            productID = "quameza.pp1.gold.16000";
        }
        QUAMEZAStoreProduct _item;
        if (productList.TryGetValue(productID, out _item))
        {
            // The grant happens at the end of the frame, through ProcessShopSale and
            // SDKPurchaseSuccess.
            StartCoroutine(ProcessShopSale(_item));
        }
    }

    #region IAPS
    /// <summary>
    /// Separate from the parameterless Init, and it must run before InitiatePurchase, which refuses
    /// to start without _store. Purchases the store reports as unconsumed are offered at once.
    /// </summary>
    public void Init(IAPStore<QUAMEZAStoreProduct> store)
    {
        _store = store;
        _store.PurchaseSuccessEvent += OnPurchaseSuccess;
        _store.PurchaseFailedEvent += OnPurchaseFailed;
        _store.PurchaseDeferredEvent += OnPurchaseDeferred;

        TryConsumingPurchases();
        // ValidatePurchases first runs after 10 seconds, then every 600 seconds.
        ActionInvoker.InvokeRepeating(this, ValidatePurchases, 10f, 600f);
    }

    /// <summary>
    /// Cancels both scheduled calls and unsubscribes, so the store does not call back into a
    /// destroyed object. Nulling _store makes later InitiatePurchase calls log an error.
    /// </summary>
    private void OnDestroy()
    {
        ActionInvoker.CancelInvoke(this, TryConsumingPurchases);
        ActionInvoker.CancelInvoke(this, ValidatePurchases);

        if (_store != null)
        {
            _store.PurchaseSuccessEvent -= OnPurchaseSuccess;
            _store.PurchaseFailedEvent -= OnPurchaseFailed;
            _store.PurchaseDeferredEvent -= OnPurchaseDeferred;

            _store = null;
        }
    }

    public void InitiatePurchase(QUAMEZAStoreProduct product, Action purchaseCollectedCallback = null)
    {
        // Logs and returns if Init(store) never ran.
        if (_store == null)
        {
            Debug.LogErrorFormat("Cannot initiate Purchase, PurchaseHandler was never initialized.");
            return;
        }

        // A store that failed to load gets an immediate failure popup, and no loading popup or
        // pending state is created.
        if (_store.LoadingError != IAPStoreError.None)
        {
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(GenericPopupRequest.GetOkPopup(Localization.Key("purchase.failed_title"), Localization.Format(Localization.Key("purchase.failed_desc"), StoreLoadingError)));
            return;
        }

        // Only one purchase may be pending. The loading popup doubles as the pending marker until
        // a store callback clears it.
        if (_purchasePopupRequest == null)
        {
            ILocalizedString localizedMessage = Localization.Key("social_loading");
            _purchasePopupRequest = new GenericPopupRequest(Localization.EmptyLocalizedString, localizedMessage, null, null, null, null, null, null, false, false);
            SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(_purchasePopupRequest);
            // Stays registered with CIGSessionRestarter until one of the three store callbacks
            // unregisters it.
            SingletonMonobehaviour<CIGSessionRestarter>.Instance.RegisterCriticalProcess(this);

            _purchaseCollectedCallback = purchaseCollectedCallback;
            _store.InitiatePurchase(product);
        }
        else
        {
            Debug.LogError("Purchase failed, Another purchase is still pending.");
        }
    }

    private void ValidatePurchases()
    {
        // Needs _store, which Init(store) sets before it schedules this call.
        _store.ValidatePurchases();
    }

    private void TryConsumingPurchases()
    {
        var unconsumedPurchases = _store.UnconsumedPurchases;
        var count = unconsumedPurchases.Length;

        if (count == 0)
            return;

        // Waits instead of stacking success popups over another popup, retrying every 60 seconds
        // until no popup is showing.
        if (SingletonMonobehaviour<PopupManager>.Instance.IsShowingPopup)
        {
            ActionInvoker.Invoke(this, TryConsumingPurchases, CONSUMPTION_RETRYTIME, false);
        }
        else
        {
            // Shows one popup per purchase. Each popup's action captures its own purchase, so
            // every purchase is consumed even though mAction and mPurchase end up holding the last
            // one.
            for (var i = 0; i < count; i++)
            {
                ShowPurchaseSuccessPopup(unconsumedPurchases[i]);
            }
        }
    }

    /// <summary>
    /// Wraps a product granted through the channel SDK in a Purchase so it follows the same popup
    /// and consume path. Consuming it calls _store.MaskPurchaseAsConsumed, so Init(store) must have
    /// run.
    /// </summary>
    public void SDKPurchaseSuccess(QUAMEZAStoreProduct _item)
    {
        ShowPurchaseSuccessPopup(new Purchase<QUAMEZAStoreProduct>(_item, ""));
    }

    private void ShowPurchaseSuccessPopup(Purchase<QUAMEZAStoreProduct> purchase)
    {
        mPurchase = purchase;
        // The product is consumed only when the popup action runs, not when the popup is
        // requested.
        mAction = () =>
        {
            OnConsumeProduct(purchase, GetProductConsumer(purchase.Product));
        };
        switch (purchase.Product.Category)
        {
            case CIGEnums.StoreProductCategory.Shop:
            case CIGEnums.StoreProductCategory.ShopSale:
                SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GenericPopupRequest(Localization.Key("build_purchase_succeeded_title"), Localization.Format(Localization.Key("build_purchase_succeeded_message"), CIGUtilities.LocalizedString(mPurchase.Product.Currencies)), Localization.Key("ok"), null, null, mAction, null, mAction));
                break;

            case CIGEnums.StoreProductCategory.Cranes:
                var cranesCount = purchase.Product.CraneCount;
                // Example: with MaxBuildCount 3, two cranes give "cranes_purchased" with 2 and 5,
                // and one crane gives "crane_purchased" with 4.
                var message = cranesCount == 1 ? Localization.Format(Localization.Key("crane_purchased"), Localization.Integer(SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount + cranesCount)) : Localization.Format(Localization.Key("cranes_purchased"), Localization.Integer(cranesCount), Localization.Integer(SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount + cranesCount));
                SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GenericPopupRequest(Localization.Key("build_purchase_succeeded_title"), message, Localization.Key("ok"), null, null, mAction, null, mAction));
                break;

            // Starter deals list currencies first, then add a line for cranes and a line for
            // levels, each only when its count is above zero.
            case CIGEnums.StoreProductCategory.StarterDeal:
                var ownedCurrenciesText = CIGUtilities.LocalizedString(purchase.Product.Currencies);
                var thisPopupMessage = Localization.Format(Localization.Key("build_purchase_succeeded_message"), ownedCurrenciesText);

                var crCount = purchase.Product.CraneCount;
                if (crCount > 0)
                {
                    var cranesMessage = crCount == 1 ? Localization.Format(Localization.Key("crane_purchased"), Localization.Integer(SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount + crCount)) : Localization.Format(Localization.Key("cranes_purchased"), Localization.Integer(crCount), Localization.Integer(SingletonMonobehaviour<CIGBuilderManager>.Instance.MaxBuildCount + crCount));
                    thisPopupMessage = Localization.Concat(thisPopupMessage, Localization.LiteralNewLineString, cranesMessage);
                }

                var levelsCount = purchase.Product.LevelCount;
                if (levelsCount > 0)
                {
                    var levelsCountText = Localization.Format(Localization.Key("levels_received"), Localization.Integer(levelsCount));
                    thisPopupMessage = Localization.Concat(thisPopupMessage, Localization.LiteralNewLineString, levelsCountText);
                }

                SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(new GenericPopupRequest(Localization.Key("build_purchase_succeeded_title"), thisPopupMessage, Localization.Key("ok"), null, null, mAction, null, mAction));
                break;

            // An unknown category gets no popup, so its action never runs and the product stays
            // unconsumed. The sound below still plays.
            default:
                Debug.LogErrorFormat("Missing PurchaseSuccessPopup for category '{0}' of '{1}'", purchase.Product.Category, purchase.Product.Identifier);
                break;
        }
        // Lowers the music to 0.2 for the length of the completion clip.
        var IAPCompletedClip = SingletonMonobehaviour<CIGAudioManager>.Instance.PlayClip(CIGEnums.Clip.IAPCompleted);
        SingletonMonobehaviour<CIGAudioManager>.Instance.SetMusicVolume(0.2f, IAPCompletedClip.length);
    }

    private void OnConsumeProduct(Purchase<QUAMEZAStoreProduct> purchase, IProductConsumer productConsumer)
    {
        // On failure the purchase is not marked consumed, and the collected callback is kept.
        if (!productConsumer.ConsumeProduct(purchase.Product))
        {
            Debug.LogErrorFormat("Failed to consume '{0}'", purchase.Product.Identifier);
            return;
        }

        // Marked and saved before the consumed event fires, so the saved data already records the
        // purchase as consumed when listeners run.
        _store.MaskPurchaseAsConsumed(purchase);
        IXBERO.Storage.Storage.SaveAll();

        productConsumer.FireProductConsumedEvent(purchase.Product);

        Debug.Log("IAP handled, purchases marked as consumed.");

        // Runs once and is then cleared. It was stored by the latest InitiatePurchase.
        if (_purchaseCollectedCallback != null)
        {
            _purchaseCollectedCallback();
            _purchaseCollectedCallback = null;
        }
    }

    private void OnPurchaseSuccess(Purchase<QUAMEZAStoreProduct> purchase)
    {
        // Closing the loading popup and clearing the marker allows the next InitiatePurchase.
        if (_purchasePopupRequest != null)
        {
            SingletonMonobehaviour<PopupManager>.Instance.ClosePopup(_purchasePopupRequest, null, true, true);
            _purchasePopupRequest = null;
        }

        ShowPurchaseSuccessPopup(purchase);
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
    }

    private void OnPurchaseFailed(QUAMEZAStoreProduct product, IAPStorePurchaseFailedError error)
    {
        // The loading state is cleared first, so a failure never blocks later purchases.
        if (_purchasePopupRequest != null)
        {
            SingletonMonobehaviour<PopupManager>.Instance.ClosePopup(_purchasePopupRequest, null, true, true);
            _purchasePopupRequest = null;
        }

        ILocalizedString failedDesc;
        switch (error)
        {
            case IAPStorePurchaseFailedError.StoreLoadingError:
                failedDesc = StoreLoadingError;
                break;
            case IAPStorePurchaseFailedError.PurchasingUnavailable:
                failedDesc = Localization.Key("purchase.failed_purchasing_unavailable");
                break;
            case IAPStorePurchaseFailedError.ExistingPurchasePending:
                failedDesc = Localization.Key("purchase.failed_pending_purchase");
                break;
            case IAPStorePurchaseFailedError.ProductUnavailable:
                failedDesc = Localization.Key("purchase.failed_product_unavailable");
                break;
            case IAPStorePurchaseFailedError.SignatureInvalid:
                failedDesc = Localization.Key("purchase.failed_signature_invalid");
                break;
            case IAPStorePurchaseFailedError.UserCancelled:
                failedDesc = Localization.Key("purchase.failed_user_cancelled");
                break;
            case IAPStorePurchaseFailedError.PaymentDeclined:
                failedDesc = Localization.Key("purchase.failed_payment_declined");
                break;
            // Unlisted errors show the generic failure title with an empty description.
            default:
                failedDesc = Localization.EmptyLocalizedString;
                break;
        }
        SingletonMonobehaviour<PopupManager>.Instance.RequestPopup(GenericPopupRequest.GetOkPopup(Localization.Key("purchase.failed_title"), Localization.Format(Localization.Key("purchase.failed_desc"), failedDesc)));
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
    }

    private void OnPurchaseDeferred(QUAMEZAStoreProduct product)
    {
        // Only ends the loading state. No message is shown and nothing is granted here.
        if (_purchasePopupRequest != null)
        {
            SingletonMonobehaviour<PopupManager>.Instance.ClosePopup(_purchasePopupRequest, null, true, true);
            _purchasePopupRequest = null;
        }
        SingletonMonobehaviour<CIGSessionRestarter>.Instance.UnregisterCriticalProcess(this);
    }

    private IProductConsumer GetProductConsumer(QUAMEZAStoreProduct product)
    {
        // Starter deals are consumed by StarterDealsManager; every other category goes to the
        // shop's IAP consumer.
        switch (product.Category)
        {
            case CIGEnums.StoreProductCategory.StarterDeal:
                return SingletonMonobehaviour<StarterDealsManager>.Instance;
            default:
                return SingletonMonobehaviour<CIGStoreManager>.Instance.IAPShopProductConsumer;
        }
    }

    private ILocalizedString StoreLoadingError
    {
        get
        {
            // Used both before a purchase starts and for StoreLoadingError failures. Errors not
            // listed here give an empty description.
            switch (_store.LoadingError)
            {
                case IAPStoreError.StoreInitializing:
                    return Localization.Key("purchase.failed_internet_connection");
                case IAPStoreError.PurchasingUnavailable:
                    return Localization.Key("purchase.failed_purchasing_unavailable");
                default:
                    return Localization.EmptyLocalizedString;
            }
        }
    }
    private IEnumerator ProcessShopSale(QUAMEZAStoreProduct _item)
    {
        // Waits for the end of the current frame before showing the success popup.
        yield return new WaitForEndOfFrame();
        SDKPurchaseSuccess(_item);
    }
    #endregion
    private IEnumerator RewardVideoCallbackRoutine()
    {
        // The callback stays in place around its call and is cleared only after the second
        // 0.1-second wait.
        yield return new WaitForSeconds(0.1f);
        rewardVideoWatchSuccessCallback();
        yield return new WaitForSeconds(0.1f);
        rewardVideoWatchSuccessCallback = null;
    }

    private ChannelAdsClient Time5RewardVideo;

    private void RequestTimeVideo5()
    {
        // Node "11" is created last in LoadRewardVideo and is the one the timed popup in Update
        // shows.
        string nodeIndex = "11";
        Time5RewardVideo = new ChannelAdsClient();
        Time5RewardVideo.OnAdLoaded += (object sender, EventArgs args) =>
        {
            Utils.Log("加载节点广告成功:" + nodeIndex);
        };
        Time5RewardVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("加载节点广告失败:" + nodeIndex + " error:" + args.Message);
        };
        Time5RewardVideo.OnAdOpening += (object sender, EventArgs args) =>
        {
            Utils.Log("显示节点广告:" + nodeIndex);
            PostEvent("激励视频", "5分钟-获得奖励");
            TrackEvent("RewardVideo", "show_success_Time5_gold");
        };
        Time5RewardVideo.OnAdClosed += (object sender, EventArgs args) =>
        {
            Utils.Log("关闭广告节点:" + nodeIndex);
        };
        Time5RewardVideo.OnAdRewarded += (object sender, AdFailedToLoadEventArgs args) =>
        {
            Utils.Log("给奖励:" + nodeIndex);
            RewardVideoCallback(true);
            PostEvent("激励视频", "5分钟-获得奖励");
            TrackEvent("RewardVideo", "get_Time5_gold");
        };
        Time5RewardVideo.CreateChannelAds(nodeIndex);
    }

    /// <summary>
    /// 显示banner
    /// </summary>
    public void ShowBanner(bool _show)
    {
        Debug.Log("播放Banner广告");
        // Stores the flag for later ShowBanner() calls. This overload shows the banner whenever it
        // exists, whatever _show is.
        _bannerAllowed = _show;
        if (banner != null)
            banner.ShowChannelAds();
    }

    /// <summary>
    ///隐藏弹窗
    /// </summary>
    public void DestroyBanner(bool _show)
    {
        Debug.Log("隐藏banner广告2");
        // Hides only when _show is false; true just re-enables later ShowBanner() calls.
        _bannerAllowed = _show;
        if (!_show)
        {
            DestroyBanner();
        }
    }

    /// <summary>
    ///获得金币
    /// </summary>
    public void AddGold(decimal num)
    {
        // Grants gold through GiveCurrencies under the "Gold" key. The timed popup calls this with
        // 40.
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GiveCurrencies(new Currencies("Gold", num));
    }

    /// <summary>
    ///获得钻石
    /// </summary>
    public void AddCash(decimal num)
    {
        // Same path as AddGold, under the "Cash" key.
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GiveCurrencies(new Currencies("Cash", num));
    }

    public void AddCranes(int num)
    {
        // Goes through CIGBuilderManager.InstanceIfAvailable rather than Instance.
        SingletonMonobehaviour<CIGBuilderManager>.InstanceIfAvailable.AddCranes(num);
    }
}
