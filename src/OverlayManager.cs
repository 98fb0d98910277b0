using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Makes the UI overlays that float above things on the island: a building's buttons, title and
/// progress bar, and the plings that show an amount just earned.
/// </summary>
public class OverlayManager : SingletonMonobehaviour<OverlayManager>
{
    [SerializeField]
    private OverlayButtons _buttonsPrefab;
    [SerializeField]
    private OverlayTitle _titlePrefab;
    [SerializeField]
    private OverlayProgress _progressPrefab;

    public OverlayButtons ButtonsPrefab
    {
        get { return _buttonsPrefab; }
    }

    public OverlayTitle TitlePrefab
    {
        get { return _titlePrefab; }
    }

    public OverlayProgress ProgressPrefab
    {
        get { return _progressPrefab; }
    }

    /// <summary>
    /// A copy of the prefab under this overlay layer, placed at the target's position.
    /// </summary>
    public T CreateOverlay<T>(GameObject target, T prefab) where T : Component
    {
        T overlay = Instantiate(prefab, transform);
        overlay.transform.position = target.transform.position;
        return overlay;
    }

    public Pling CreatePling(Pling prefab, Vector3 position)
    {
        Pling pling = Instantiate(prefab, transform);
        pling.transform.position = position;
        return pling;
    }
}
