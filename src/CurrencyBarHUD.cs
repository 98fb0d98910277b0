using CIG.Translation;
using IXBERO.Core;
using LanvoRix;
using UnityEngine;

/// <summary>
/// A HUD bar showing the player's amount of one currency, kept up to date from the game state,
/// with a badge while that currency is on sale.
/// </summary>
public class CurrencyBarHUD : MonoBehaviour
{
    [SerializeField]
    private string _currency = CIGGameState.CashCurrency;
    [SerializeField]
    private LocalizedText _amountLabel;
    [SerializeField]
    private GameObject _saleBadge;

    private void Start()
    {
        SingletonMonobehaviour<GameState>.Instance.ValueChangedEvent += OnGameStateValueChanged;
        UpdateAmount();
    }

    private void OnDestroy()
    {
        if (SingletonMonobehaviour<GameState>.IsAvailable)
        {
            SingletonMonobehaviour<GameState>.Instance.ValueChangedEvent -= OnGameStateValueChanged;
        }
    }

    public void EnableSale()
    {
        _saleBadge.SetActive(true);
    }

    public void DisableSale()
    {
        _saleBadge.SetActive(false);
    }

    private void OnGameStateValueChanged(string key, object oldValue, object newValue)
    {
        if (key == CIGGameState.BalanceKey)
        {
            UpdateAmount();
        }
    }

    private void UpdateAmount()
    {
        CIGGameState gameState = SingletonMonobehaviour<GameState>.InstanceAs<CIGGameState>();
        if (gameState != null)
        {
            _amountLabel.LocalizedString = Localization.Integer(gameState.Balance.GetValue(_currency));
        }
    }
}
