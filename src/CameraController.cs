using System.Collections;
using UnityEngine;

/// <summary>
/// Moves and zooms the main camera.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController instance;
    private Camera _camera;
    private Coroutine _move;

    private void Awake()
    {
        instance = this;
        _camera = GetComponent<Camera>();
    }

    /// <summary>
    /// Moves and zooms over the duration so that the position sits at the screen rect's centre and the
    /// bounds fill the rect; answers the previous position and zoom.
    /// </summary>
    public Pair<Vector3, float> FocusOnTarget(Bounds bounds, Vector3 position, Rect screenRect, float duration)
    {
        var previous = new Pair<Vector3, float>(transform.position, _camera.orthographicSize);
        float height = _camera.pixelHeight;
        float zoom = Mathf.Max(bounds.size.x / screenRect.width, bounds.size.y / screenRect.height) * height / 2;
        Vector3 screenOffset = screenRect.center - new Vector3(_camera.pixelWidth / 2f, height / 2f);
        Vector3 target = position - screenOffset * (2 * zoom / height);
        target.z = transform.position.z;
        MoveTo(target, zoom, duration);
        return previous;
    }

    public void ZoomTo(float zoom, float duration)
    {
        MoveTo(transform.position, zoom, duration);
    }

    private void MoveTo(Vector3 position, float zoom, float duration)
    {
        if (_move != null)
        {
            StopCoroutine(_move);
        }
        _move = StartCoroutine(Move(position, zoom, duration));
    }

    private IEnumerator Move(Vector3 position, float zoom, float duration)
    {
        Vector3 startPosition = transform.position;
        float startZoom = _camera.orthographicSize;
        for (float t = 0; t < duration;)
        {
            yield return null;
            t += Time.deltaTime;
            transform.position = Vector3.Lerp(startPosition, position, t / duration);
            _camera.orthographicSize = Mathf.Lerp(startZoom, zoom, t / duration);
        }
    }
}
