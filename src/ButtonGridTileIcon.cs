/*
 * Wraps a grid tile icon around a button and attaches an optional click handler to it in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LanvoRix;

public class ButtonGridTileIcon : GridTileIcon
{
    [SerializeField]
    private Button _button;

    public void Init(UnityAction action)
    {
        if (action != null) _button.onClick.AddListener(action);
    }
}
