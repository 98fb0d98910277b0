using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the world map camera between the overview (where it stands when the scene starts) and a
/// close-up of one island button, smoothly or at once.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraTransition : MonoBehaviour
{
    /// <summary>
    /// The camera's orthographic size on a close-up.
    /// </summary>
    [SerializeField]
    private float _zoomedInSize = 150f;

    private Camera _camera;
    private Vector3 _overviewPosition;
    private float _overviewSize;
    private IEnumerator _routine;

    /// <summary>
    /// The overview is taken where the camera stands when first used.
    /// </summary>
    private Camera Camera
    {
        get
        {
            if (_camera == null)
            {
                _camera = GetComponent<Camera>();
                _overviewPosition = transform.position;
                _overviewSize = _camera.orthographicSize;
            }
            return _camera;
        }
    }

    public void ZoomOut(float seconds)
    {
        MoveTo(_overviewPosition, _overviewSize, seconds);
    }

    public void ZoomOutInstant()
    {
        MoveTo(_overviewPosition, _overviewSize, 0f);
    }

    public void ZoomInOn(GameObject target, float seconds)
    {
        MoveTo(CloseUpPosition(target), _zoomedInSize, seconds);
    }

    /// <summary>
    /// Without a target the camera zooms in where it stands.
    /// </summary>
    public void ZoomInOnInstant(GameObject target)
    {
        MoveTo(CloseUpPosition(target), _zoomedInSize, 0f);
    }

    private Vector3 CloseUpPosition(GameObject target)
    {
        Vector3 position = target != null ? target.transform.position : transform.position;
        position.z = transform.position.z;
        return position;
    }

    private void MoveTo(Vector3 position, float size, float seconds)
    {
        Camera camera = Camera;
        if (_routine != null)
        {
            StopCoroutine(_routine);
            _routine = null;
        }

        if (seconds <= 0f || !gameObject.activeInHierarchy)
        {
            transform.position = position;
            camera.orthographicSize = size;
            return;
        }

        StartCoroutine(_routine = MoveRoutine(position, size, seconds));
    }

    private IEnumerator MoveRoutine(Vector3 position, float size, float seconds)
    {
        Vector3 startPosition = transform.position;
        float startSize = Camera.orthographicSize;

        for (float elapsed = 0f; elapsed < seconds; elapsed += Time.deltaTime)
        {
            float t = Mathf.SmoothStep(0f, 1f, elapsed / seconds);
            transform.position = Vector3.Lerp(startPosition, position, t);
            Camera.orthographicSize = Mathf.Lerp(startSize, size, t);
            yield return null;
        }

        transform.position = position;
        Camera.orthographicSize = size;
        _routine = null;
    }
}
