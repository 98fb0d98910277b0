using UnityEngine;

/// <summary>
/// A game in the "other games" grid of OtherGamesPopupState.
/// </summary>
public class OtherGameItem : MonoBehaviour
{
}
