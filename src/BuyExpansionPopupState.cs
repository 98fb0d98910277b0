/*
 * Drives the popup for buying a locked expansion block. OpenPopup stores the block from the
 * request and shows its price. BuyWith works out the amount, closes the popup and, once the game
 * state confirms the spend, unlocks the block and updates stats and tracking. A reward-video path
 * sets isDiscount through DiscountBuy so that the next BuyWith spends zero, and GiveReward is a
 * second zero-cost path that uses the currency saved in mCurrency.
 */
using UnityEngine;
using System.Collections;
using LanvoRix;
using static CIGExpansions;
using LanvoRix.Tracking;

public class BuyExpansionPopupState : PopupBaseState
{
    private ExpansionBlock _block;
    private string mCurrency;
    public bool isDiscount = false;

    override public void OpenPopup (PopupRequest request)
        {
            base.OpenPopup (request);
            // Clears a discount left over from an earlier opening so it cannot make this purchase
            // free.
            isDiscount = false;
            Debug.Log ("打开扩建土地窗口");
            // Throws InvalidCastException if the popup is opened with any other request type.
            var buyRequest = (BuyExpansionPopupRequest)request;
            _block = buyRequest.Block;
            ((BuyExpansionPopupView)View).SetPrice (_block.Price);
        }

    public override void Enter (State oldState)
    {
        base.Enter (oldState);

        Singleton<Trackers>.Instance.Track (new ScreenView ("BuyLand"));
    }

    public void BuyWith (string currency)
        {
            // Amounts come from the block's Cash price: Cash pays ten times it, and Gold pays that
            // divided by 10000 times 0.8, so a price of 50000 gives 500000 Cash or 40 Gold.
            decimal num = _block.Price.GetValue ("Cash") * 10;
            if (isDiscount)
            {
                num = 0;
                // Reset here so each granted discount makes only one purchase free.
                isDiscount = false;
            }
            else if (currency == "Gold")
            {
                num = num / 10000 * (decimal)0.8f;
            }
            var toSpend = new Currencies (currency, num);

            ClosePopup (() => GameState.InstanceAs<CIGGameState> ().SpendCurrencies (toSpend, (succes, spent) =>
            {
                if (succes)
                {
                    // Only a paid purchase reaches this call; the zero-cost discount purchase
                    // skips it.
                    if (num != 0)
                    {
                        YcoolSDKManager.instance.WatchFullVideo(8);
                        YCoolSDK.Channel.Utils.Log("购买土地-非广告获得");
                    }
                    CityIsland.Current.expansions.UnlockBlock (_block, toSpend);
                    YcoolSDKManager.instance.PostEvent("扩建地块","扩建地块-购买成功");
                    YcoolSDKManager.instance.TrackEvent("Extern_land","extern_land_buy_gold_or_cash");
                    var gameStats = GameStats.InstanceAs<CIGGameStats>();
                    if (gameStats != null)
                    {
                        gameStats.AddNumberOfExpansionsPurchased (1);
                        if (spent.GetValue ("Gold") > 0)
                        {
                            var customTrackParameter = string.Format ("#{0}", gameStats.NumberOfExpansionsPurchased);
                            Singleton<Trackers>.Instance.Track (new MinGold ("Expansion", (int)spent.GetValue ("Gold"), customTrackParameter));
                        }
                    }
                }
            }));
        }

    public void WactchExpanisionRewardVideoSuccess()
    {
        StartCoroutine(GiveReward ());
    }

    IEnumerator GiveReward()
    {
        yield return new WaitForEndOfFrame ();
        _block.Price.GetValue (mCurrency);
        // Spends zero of the currency saved by BuyWithRewardVideo, so the block unlocks for free
        // when the spend succeeds.
        Currencies toSpend = new Currencies (mCurrency, 0);
        ClosePopup (() => GameState.InstanceAs<CIGGameState> ().SpendCurrencies (toSpend, (succes, spent) =>
            {
                if (succes)
                {
                    CityIsland.Current.expansions.UnlockBlock (_block, toSpend);
                    var gameStats = GameStats.InstanceAs<CIGGameStats>();
                    if (gameStats != null)
                    {
                        gameStats.AddNumberOfExpansionsPurchased(1);
                        var customTrackParameter = string.Format ("#{0}", gameStats.NumberOfExpansionsPurchased);
                        Singleton<Trackers>.Instance.Track (new MinGold ("Expansion", (int)spent.GetValue ("Gold"), customTrackParameter));
                    }
                }
            }));
    }
        
        public void BuyWithRewardVideo(string currency)
    {
        mCurrency = currency;
        YcoolSDKManager.instance.PostEvent("激励视频","扩建地块-请求");
        YcoolSDKManager.instance.TrackEvent("RewardVideo","extern_land_request");
        // DiscountBuy is passed as the callback, so this free Cash purchase runs through BuyWith
        // rather than GiveReward.
        YcoolSDKManager.instance.WatchVideoSuccess(DiscountBuy,5);
    }

    public void DiscountBuy()
    {
        isDiscount = true;
        BuyWith ("Cash");
    }
    }
