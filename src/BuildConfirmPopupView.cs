/*
 * Popup view for confirming a placement: it shows an optional hint and an immediate-finish cost,
 * and passes each of its four button clicks to the popup's state. The state is cast to
 * BuildConfirmPopupState, which carries out finish, cancel, flip and immediate finish.
 */
using CIG.Translation;
using LanvoRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildConfirmPopupView : PopupBaseView
{
  [SerializeField]
  private LocalizedText _hintLabel;
  [SerializeField]
  private GameObject _immediateContainer;
  [SerializeField]
  private LocalizedText _immediateCostLabel;

  public void SetHintText(ILocalizedString text)
  {
    _hintLabel.gameObject.SetActive(true);
    _hintLabel.LocalizedString = text;
  }

  public void UpdateImmediateCost(ILocalizedString cost)
  {
    // The immediate-finish container is hidden when the cost compares equal to the empty localized
    // string, but the label is still assigned either way.
    _immediateContainer.SetActive(cost != Localization.EmptyLocalizedString);
    _immediateCostLabel.LocalizedString = cost;
  }


  public void OnFinishClicked()
  {
    ((BuildConfirmPopupState)State).Finish();
  }

  public void OnCancelClicked()
  {
    ((BuildConfirmPopupState)State).Cancel();
  }

  public void OnFlipClicked()
  {
    ((BuildConfirmPopupState)State).Flip();
  }

  public void OnImmediateClicked()
  {
    ((BuildConfirmPopupState)State).ImmediateFinish();
  }
}
