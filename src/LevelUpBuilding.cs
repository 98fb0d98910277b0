/*
 * One building card in the level-up popup, showing the building's sprite, its name and a marker.
 * The popup plays its slide-in tweener and sets its scale.
 */
using CIG.Translation;
using Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpBuilding : MonoBehaviour
{
  [SerializeField]
  private GameObject _imageContainer;
  [SerializeField]
  private Image _frontImage;
  [SerializeField]
  private Image _marker;
  [SerializeField]
  private LocalizedText _name;
  [SerializeField]
  private Tweener _slideInTweener;

  public Tweener SlideInTweener
  {
    get
    {
      return _slideInTweener;
    }
  }

  public void SetBuilding(int level, CIGBuilding building)
  {
    // The object is renamed to the type name and the building name joined by a colon, for example
    // "LevelUpBuilding:House".
    this.name = string.Format("{0}:{1}", (GetType()).Name, building.name);

    _frontImage.sprite = building.tile.spriteRenderer.sprite;
    // The marker shows only when the given level equals the first entry of the building's
    // unlockLevels.
    _marker.enabled = building.unlockLevels[0] == level;
    _name.LocalizedString = building.LocalName;
  }

  public void SetScale(float scale)
  {
    // Only the image container is scaled, evenly on all axes, so the name label keeps its size.
    _imageContainer.transform.localScale = scale * Vector3.one;
  }
}
