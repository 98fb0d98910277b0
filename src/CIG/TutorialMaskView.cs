using UnityEngine;

namespace CIG
{
    /// <summary>
    /// A dark layer over the screen with a hole that shows one element (the tutorial points at the
    /// shop's first item). The hole is a rect in the parent's space with its anchors; when it is
    /// not clickable, taps on the hole are blocked too.
    /// </summary>
    public class TutorialMaskView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _hole;
        [SerializeField]
        private GameObject _holeBlocker;

        public void Show(Rect rect, Vector2 anchorMin, Vector2 anchorMax, bool clickable)
        {
            _hole.anchorMin = anchorMin;
            _hole.anchorMax = anchorMax;
            _hole.anchoredPosition = new Vector2(rect.x, rect.y);
            _hole.sizeDelta = rect.size;
            _holeBlocker.SetActive(!clickable);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
