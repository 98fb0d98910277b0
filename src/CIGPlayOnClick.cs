/*
 * Plays a sound effect when the assigned Clickable reports a click, if sound effects are enabled
 * in settings. The required body is set to kinematic and the collider to a trigger, so physics
 * neither moves the object nor resolves its collisions.
 */
using UnityEngine;
using LanvoRix;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Clickable))]
public class CIGPlayOnClick : MonoBehaviour
{
    [SerializeField]
    private AudioClip SoundFx;

    [SerializeField]
    private Clickable clickable;

    private AudioSource _audioSource;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    private void Start()
    {
        GetComponent<Rigidbody2D>().isKinematic = true;
        GetComponent<Collider2D>().isTrigger = true;

        if (clickable != null)
        {
            // The handler is subscribed in Start and removed in OnDestroy, so the Clickable keeps
            // no reference to it once this object is destroyed.
            clickable.OnClickEvent += OnClickEvent;
        }
    }

    private void OnDestroy()
    {
        if (clickable != null)
        {
            clickable.OnClickEvent -= OnClickEvent;
        }
    }

    private void OnClickEvent(GameObject target)
    {
        if (Singleton<CIGSettings>.Instance.SoundEffectsEnabled &&
            SoundFx != null)
        {
            _audioSource.PlayOneShot(SoundFx);
        }
    }
}
