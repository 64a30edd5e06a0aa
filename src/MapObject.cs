using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An object placed on the farm map. Its animator runs only while its main renderer is on screen.
/// </summary>
public abstract class MapObject : Handler
{
    protected Animator _animator;
    protected Bounds _cachedBounds;
    private Renderer _mainRenderer;
    private bool _visible = true;

    protected virtual void Awake()
    {
        _mainRenderer = GetMainRenderer(_animator);
    }

    protected virtual Renderer GetMainRenderer(Animator animator)
    {
        return GetComponentInChildren<Renderer>();
    }

    public abstract void UpdateReservedSpaceOnMap(bool updateGraph = true);

    protected abstract void FreeSpaceOnMap();

    public abstract Bounds GetBounds();

    /// <summary>
    /// What the input system calls on a tap.
    /// </summary>
    public abstract bool OnClick(PointerEventData eventData);

    public abstract int GetFarmMinLevel();

    protected abstract bool CanDrop();

    /// <summary>
    /// Puts a pooled flat shadow under the given transform, or under the object when it is null,
    /// scaled to the bounds' width and depth when asked.
    /// </summary>
    protected void ApplyStaticShadow(Transform shadow, string prefab, bool scaleToBounds)
    {
        GameObject shadowObject = ObjectPool.GetObject<GameObject>(prefab);
        shadowObject.transform.SetParent(shadow != null ? shadow : transform, false);
        shadowObject.transform.localPosition = Vector3.zero;
        if (scaleToBounds)
        {
            Vector3 size = GetBounds().size;
            shadowObject.transform.localScale = new Vector3(size.x, 1, size.z);
        }
    }

    public bool isAnimatorEnabled
    {
        get { return _animator != null && _animator.enabled; }
    }

    private void Update()
    {
        if (_mainRenderer != null && _mainRenderer.isVisible != _visible)
        {
            _visible = _mainRenderer.isVisible;
            OnVisibilityChanged(_mainRenderer, _visible);
        }
    }

    protected virtual void OnVisibilityChanged(Renderer r, bool visible)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.enabled = visible;
        if (visible)
        {
            OnAnimatorEnabled();
        }
    }

    protected virtual void OnAnimatorEnabled()
    {
    }

    /// <summary>
    /// Called when the object leaves the map or the pool takes it back.
    /// </summary>
    protected virtual void OnResetState()
    {
    }

    private void OnDisable()
    {
        OnResetState();
    }
}
