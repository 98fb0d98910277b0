using CIG.Translation;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// A short-lived label that rises above something to show an amount just earned, optionally with
/// particles. It removes itself after its lifetime.
/// </summary>
public class Pling : MonoBehaviour
{
    [SerializeField]
    private LocalizedText _label;
    [SerializeField]
    private Tweening.Tweener _tweener;
    [SerializeField]
    private float _lifetime = 1.5f;

    public void Show(ILocalizedString text)
    {
        _label.LocalizedString = text;
        if (_tweener != null)
        {
            _tweener.Play();
        }
        Destroy(gameObject, _lifetime);
    }

    public void ShowWithParticles(ILocalizedString text, CIGEnums.ParticleType particleType)
    {
        SpawnedParticles particlesPrefab = SingletonMonobehaviour<ParticlesAssetCollection>.Instance.GetAsset(particleType);
        if (particlesPrefab != null)
        {
            SpawnedParticles particles = Instantiate(particlesPrefab, transform.position, Quaternion.identity);
            particles.Play();
        }
        Show(text);
    }
}
