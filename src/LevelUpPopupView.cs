/*
 * Level-up popup that shows cash and gold rewards and a horizontal strip of cards for the
 * buildings just unlocked. Show reuses pooled cards, resets the tweeners and starts
 * AnimationRoutine. After set delays, that routine plays the open tweeners and particles, then
 * slides each card in one by one while snapping the strip to centre it. FinishAnimation snaps to
 * the middle card, turns scrolling back on, shows the continue button and plays the rewards
 * tweener. Tapping the overlay skips straight to that end state. Scrolling rescales the cards by
 * their distance from the scroll rect's centre, and releasing a drag snaps to the nearest active
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using CIG.Translation;
using LanvoRix;
using IXBERO.Core;
using Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopupView : PopupBaseView
{
  [SerializeField]
  private LevelUpBuilding _levelUpBuildingPrefab;
  [SerializeField]
  private LocalizedText _congratulationsLevelReachedLabel;
  [SerializeField]
  private GameObject _newBuildingsContainer;
  [SerializeField]
  private ScrollRect _scrollRect;
  [SerializeField]
  private HorizontalLayoutGroup _itemLayout;
  [SerializeField]
  private GameObject _cashRewardContainer;
  [SerializeField]
  private LocalizedText _cashRewardText;
  [SerializeField]
  private GameObject _goldRewardContainer;
  [SerializeField]
  private LocalizedText _goldRewardText;
  [SerializeField]
  private AnimationCurve _itemScaleCurve;
  [SerializeField]
  private AnimationCurve _snapAnimationCurve;
  [SerializeField]
  private AnimationCurve _slideInSnapAnimationCurve;
  [SerializeField]
  private AnimationCurve _backToCenterSnapAnimationCurve;
  [SerializeField]
  private float _startAnimationDelay;
  [SerializeField]
  private float _slideStartDelay;
  [SerializeField]
  private float _slideItemDelay;
  [SerializeField]
  private GameObject _animationOverlay;
  [SerializeField]
  private GameObject _continueButton;
  [SerializeField]
  private Tweener[] _openTweeners;
  [SerializeField]
  private Tweener _rewardsTweener;
  [SerializeField]
  private ParticleSystem _particleSystem;

  /// <summary>
  /// The number of cards in use for the current Show. _buildingsList may hold more cards, kept
  /// inactive for reuse.
  /// </summary>
  private int buildingCount;
  private readonly List<LevelUpBuilding> _buildingsList = new List<LevelUpBuilding>();
  /// <summary>
  /// Running coroutines are stored so that a restart, a skip or a drag can stop them.
  /// </summary>
  private Coroutine _animationRoutine;
  private Coroutine _snapRoutine;
  private Coroutine _slideInSnapRoutine;

  public override void Init()
  {
    base.Init();
    // The listener is added once here and removed in OnDestroy, so it is not added again on each
    // Open.
    _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
  }

  public override void Open()
  {
    base.Open();

    FPSLimiter.Instance.PushUnlimitedFPSRequest(this);
  }

  public override void Close()
  {
    _particleSystem.Stop();

    FPSLimiter.Instance.PopUnlimitedFPSRequest(this);

    base.Close();
    // The banner is destroyed after the base Close has run.
    YcoolSDKManager.instance.DestroyBanner(true);
  }

  private void OnDestroy()
  {
    if (_scrollRect != null)
      _scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
  }

  public void Show(int level, ILocalizedString congratulationsLevelReachedText, List<CIGBuilding> buildings, Currencies currencies)
  {
    _congratulationsLevelReachedLabel.LocalizedString = congratulationsLevelReachedText;

    // Each reward container is shown only when its currency exists and is above 0. The text is set
    // even when the container stays hidden.
    _cashRewardContainer.SetActive(currencies.Contains("Cash") && currencies.GetValue("Cash") > 0);
    _cashRewardText.LocalizedString = Localization.Integer(currencies.GetValue("Cash"));

    _goldRewardContainer.SetActive(currencies.Contains("Gold") && currencies.GetValue("Gold") > 0);
    _goldRewardText.LocalizedString = Localization.Integer(currencies.GetValue("Gold"));

    buildingCount = buildings.Count;

    for (int i = 0; i < buildingCount; i++)
    {
      // The card pool grows only when this level unlocks more buildings than any earlier Show; the
      // loop below hides the extra cards.
      if (_buildingsList.Count <= i)
      {
        LevelUpBuilding levelUpBuilding = Instantiate(_levelUpBuildingPrefab, _itemLayout.transform);
        _buildingsList.Add(levelUpBuilding);
      }

      LevelUpBuilding card = _buildingsList[i];
      card.gameObject.SetActive(true);
      card.SetBuilding(level, buildings[i]);
    }

    for (int i = buildingCount, j = _buildingsList.Count; i < j; i++)
    {
      _buildingsList[i].gameObject.SetActive(false);
    }

    // Calling Show again while the animation is running stops it, so only one sequence drives the
    // tweeners.
    if (_animationRoutine != null)
      StopCoroutine(_animationRoutine);

    ResetTweeners();

    _newBuildingsContainer.SetActive(buildingCount > 0);

    _animationRoutine = StartCoroutine(AnimationRoutine());
  }

  public void OnAnimationOverlayClicked()
  {
    // Skipping hides the overlay, stops the sequence and stops every slide-in tweener, passing
    // true where ResetTweeners passes false, before running the same end state as a full play.
    _animationOverlay.SetActive(false);

    if (_animationRoutine != null)
    {
      StopCoroutine(_animationRoutine);
      _animationRoutine = null;
    }

    for (int i = 0, j = _buildingsList.Count; i < j; i++)
      _buildingsList[i].SlideInTweener.StopAndReset(true);

    FinishAnimation();
  }

  public void OnBeginDrag()
  {
    // Stopping the snap lets the user's drag move the strip without the coroutine pulling it back.
    if (_snapRoutine != null)
      StopCoroutine(_snapRoutine);
  }

  public void OnEndDrag()
  {
    // Finds the active card whose x is closest to the scroll rect's centre. If no card is active,
    // itemIndex stays -1 and no snap starts.
    float minDelta = float.MaxValue;
    int itemIndex = -1;

    for (int i = 0, j = _buildingsList.Count; i < j; i++)
    {
      LevelUpBuilding levelBuilding = _buildingsList[i];

      if (!levelBuilding.gameObject.activeSelf)
        continue;

      float deltaX = Mathf.Abs(levelBuilding.transform.position.x - _scrollRect.transform.position.x);

      if (deltaX < minDelta)
      {
        minDelta = deltaX;
        itemIndex = i;
      }
    }

    if (itemIndex >= 0)
      _snapRoutine = StartCoroutine(SnapRoutine(itemIndex, _snapAnimationCurve));
  }

  private void ResetTweeners()
  {
    for (int i = 0, j = _buildingsList.Count; i < j; i++)
      _buildingsList[i].SlideInTweener.StopAndReset(false);

    // The condition j > i is the same as i < j, so every open tweener is reset.
    for (int i = 0, j = _openTweeners.Length; j > i; i++)
      _openTweeners[i].StopAndReset(false);

    _rewardsTweener.StopAndReset(false);
  }

  private IEnumerator AnimationRoutine()
  {
    // Horizontal scrolling and the continue button stay off until FinishAnimation turns them back
    // on.
    _scrollRect.horizontal = false;
    _continueButton.SetActive(false);

    yield return new WaitForSeconds(_startAnimationDelay);

    for (int i = 0, j = _openTweeners.Length; i < j; i++)
      _openTweeners[i].Play();

    _particleSystem.Play();
    yield return new WaitForSeconds(_slideStartDelay);


    if (buildingCount > 0)
    {
      int itemIndex = 0;
      // Before the slide-in starts, the strip is shifted so that the first card sits at the scroll
      // rect's centre.
      Vector3 deltaPosition = _itemLayout.transform.position;
      deltaPosition.x -= GetDeltaPositionToCenter(itemIndex);
      _itemLayout.transform.position = deltaPosition;
    }
    _animationOverlay.SetActive(true);

    LevelUpBuilding cuttentLevelUpBuilding;

    for (int i = 0; i < buildingCount; i++)
    {
      cuttentLevelUpBuilding = _buildingsList[i];
      cuttentLevelUpBuilding.SlideInTweener.Play();

      // Each card's snap replaces the one before it, so only the latest snap moves the strip.
      if (_slideInSnapRoutine != null)
        StopCoroutine(_slideInSnapRoutine);
      _slideInSnapRoutine = StartCoroutine(SnapRoutine(i, _slideInSnapAnimationCurve));

      // Waits for this card's slide-in to end, rescaling all cards each frame as the strip moves.
      while (cuttentLevelUpBuilding.SlideInTweener.IsPlaying)
      {
        ScaleAllItems();
        yield return null;
      }

      yield return new WaitForSeconds(_slideItemDelay);
    }

    FinishAnimation();
  }

  private void FinishAnimation()
  {
    if (buildingCount > 0)
    {
      // Integer division picks the middle card: 5 cards give index 2, the third card; 4 cards also
      // give index 2, the card just right of centre.
      int itemIndex = buildingCount / 2;

      if (_slideInSnapRoutine != null)
        StopCoroutine(_slideInSnapRoutine);
      _slideInSnapRoutine = StartCoroutine(SnapRoutine(itemIndex, _backToCenterSnapAnimationCurve));
    }

    _animationOverlay.SetActive(false);
    _scrollRect.horizontal = true;
    _continueButton.SetActive(true);

    _rewardsTweener.Play();
  }

  private void OnScrollRectValueChanged(Vector2 value)
  {
    ScaleAllItems();
  }

  private void ScaleAllItems()
  {
    for (int i = 0, j = _buildingsList.Count; i < j; i++)
    {
      LevelUpBuilding levelUpBuilding = _buildingsList[i];
      float deltaX = Mathf.Abs(levelUpBuilding.transform.position.x - _scrollRect.transform.position.x);
      // The scale comes from the curve evaluated at the card's horizontal distance from the scroll
      // rect's centre.
      float scale = _itemScaleCurve.Evaluate(deltaX);

      levelUpBuilding.SetScale(scale);
    }
  }

  /// <summary>
  /// Moves the strip so the given card ends up at the scroll rect's centre. The offset is measured
  /// once at the start, and the curve is evaluated at elapsed seconds beginning from 0. For
  /// example, startX 0, an offset of 120 and a curve value of 0.5 give x = -60.
  /// </summary>
  private IEnumerator SnapRoutine(int itemIndex, AnimationCurve animationCurve)
  {
    float deltaPositionToCenter = GetDeltaPositionToCenter(itemIndex);
    float seconds = 0;
    float evaluationValue;
    var startX = _itemLayout.transform.position.x;

    do
    {
      evaluationValue = animationCurve.Evaluate(seconds);
      seconds += Time.deltaTime;

      Vector3 position = _itemLayout.transform.position;
      position.x = Mathf.Lerp(startX, startX - deltaPositionToCenter, evaluationValue);
      _itemLayout.transform.position = position;
      yield return null;
    } while (evaluationValue < 1.0f);
  }

  private float GetDeltaPositionToCenter(int itemIndex)
  {
    // Positive when the card lies to the right of the scroll rect's centre.
    return _buildingsList[itemIndex].transform.position.x - _scrollRect.transform.position.x;
  }
}
