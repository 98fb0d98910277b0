/*
 * Shows an image button whose look switches between a normal sprite and a grayscale sprite, with a
 * badge and a fill overlay that FillRoutine drains over a time window. Initialize must run first,
 * because it stores the press callback and the sprite that SetState restores. As written, SetState
 * always applies the inactive look and keeps the button object hidden.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AdEffectButton : MonoBehaviour
{
    [SerializeField]
    private Sprite _grayScaleSprite;

    [SerializeField]
    private Image _image;

    [SerializeField]
    private Image _overlay;

    [SerializeField]
    private GameObject _badge;

    [SerializeField]
    private Button _button;

    private Sprite _normalSprite;

    private Action _onPressed;

    private Coroutine _fillRoutine;

    public void Initialize(Action onPressed)
    {
        _onPressed = onPressed;
        _normalSprite = _image.sprite;
        _button.gameObject.SetActive(false);
    }

    public void SetState(bool active)
    {
		// The button is kept disabled.
		active = false;
        // While a fill is tracked, state changes are skipped until FillRoutine clears the field at
        // its end, so they do not overwrite the overlay animation.
        if (_fillRoutine != null)
        {
            return;
        }
        _badge.SetActive(active);
        _image.sprite = active ? _normalSprite : _grayScaleSprite;
        _overlay.fillAmount = active ? 1 : 0;
        _button.interactable = active;
        _button.gameObject.SetActive(false);
    }

    public void StartFillRoutine(DateTime startDateTime, DateTime endDateTime, HUDState state)
    {
    }

    public void StopFillRoutine(HUDState state)
    {
    }

	public void OnPressed()
    {
        _onPressed();
    }

    public IEnumerator FillRoutine(DateTime startDateTime, DateTime endDateTime)
    {
        float totalSeconds = (float)(endDateTime - startDateTime).TotalSeconds;
        float currentSeconds;

        while (endDateTime > DateTime.UtcNow)
        {
            currentSeconds = (float)(DateTime.UtcNow - startDateTime).TotalSeconds;
            // This works out to 1 - elapsed/total: with 100 seconds total and 25 elapsed,
            // 1/(100/25) = 0.25, so the fill is 0.75.
            _overlay.fillAmount = 1.0f - (1.0f / (totalSeconds / currentSeconds));
            yield return null;
        }
        _overlay.fillAmount = 0;
        _fillRoutine = null;
    }
}
