/*
 * One daily reward entry, a currency name and an amount set in the inspector, which pays itself
 * out into the game state.
 */
using LanvoRix;
using IXBERO.Core;
using QUAMEZA.ExtensionMethods;
using UnityEngine;
using Currencies = LanvoRix.Currencies;

[System.Serializable]
public class DailyReward  {

    [SerializeField]
    private string _currency;
    [SerializeField]
    private float _value;

    public string Currency  { get { return _currency; } }
    /// <summary>
    /// The amount is stored as a float and converted to decimal on every read.
    /// </summary>
    public decimal Value    { get { return (decimal) _value;   } }
    public void CollectReward()
    {
       
        // The currency name "LevelUp" is paid as XP, with the amount from GetXpForLevelsUp(Value).
        // Any other name pays Value of that currency directly.
        var reward = Currency == "LevelUp"
            ? new LanvoRix.Currencies("XP", SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GetXpForLevelsUp(Value))
            : new LanvoRix.Currencies(Currency, Value);

        Debug.Log("DailyrEward  C:" +reward);
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().EarnCurrencies(reward, null);

        ShowInterstitialAd(2);
    }
    
    public void ShowInterstitialAd(int node)
    {
        Debug.Log("显示广告："+ node);
    }

    public void CollectRewardX2()
    {
        var reward = Currency == "LevelUp"
            ? new LanvoRix.Currencies("XP", SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().GetXpForLevelsUp(Value))
            : new LanvoRix.Currencies(Currency, Value);

        Debug.Log("DailyrEward  X2:" + reward);
        // Adding the reward to itself gives the doubled payout. Unlike CollectReward, this method
        // does not call ShowInterstitialAd.
        reward += reward;
        SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>().EarnCurrencies(reward, null);
    }

    
}
