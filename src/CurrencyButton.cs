using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that pays with a currency; it is disabled while there is nothing to pay for.
/// </summary>
public class CurrencyButton : MonoBehaviour
{
    [SerializeField]
    private Button _button;

    public bool Interactable
    {
        get { return _button.interactable; }
        set { _button.interactable = value; }
    }
}
