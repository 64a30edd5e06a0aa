/*
 * Gives a map animal its idle life: wandering, periodic sounds, short panics, fleeing loud noises
 * and being squashed by running vehicles. Awake caches the movement controller, animator, audio
 * source and mesh size, and OnEnable then schedules the first move and starts a self-repeating
 * sound loop. Vehicle triggers and visibility changes drive Flatten and ReturnToTheBaseSize
 * through delayed calls that cancel each other, with _flattened as the state both check.
 * Subclasses tune it through virtual hooks for sound timing, speed, movement and the flatten
 * animation.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.EventSystems;

public class Animal : MapObject
{
    public Action onMouseEnter;
    public Action onMouseOver;
    public Action onMouseExit;

    private AnimalMovementController _movementController;
    protected AudioSource _audioSource;
    private Vector3 _size;
    /// <summary>
    /// Covers both the Vehicle and MapVehicle layers; the triggers and the off-screen overlap check
    /// only react to colliders on these.
    /// </summary>
    private LayerMask _vehiclesMask;
    protected bool _inPanic;
    /// <summary>
    /// Set by Flatten and cleared by ReturnToTheBaseSize or a reset; both methods check it first,
    /// so duplicate delayed calls do not replay sounds or animation.
    /// </summary>
    protected bool _flattened;
    private Pair<Vector3, float> _cameraData;

    [SerializeField]
    protected float _movementSpeed = 0.7f;
    
    /// <summary>
    /// GetMovementInterval feeds these to the integer Random.Range, whose upper bound is exclusive,
    /// so the pause is a whole number from 4 to 7.
    /// </summary>
    private int
        _minInterval = 4,
        _maxInterval = 8,
        _movementRange = 11;

    /// <summary>
    /// Looks up a localised name under the key "Animal." plus the class name, so a type named Dog
    /// reads the key Animal.Dog.
    /// </summary>
    public static string TypeToName(Type type)
    {
        return SmartLocalization.LanguageManager.Instance.GetTextValue("Animal."+type.Name);
    }

    protected override void Awake()
    {
        _vehiclesMask = LayerMask.GetMask("Vehicle", "MapVehicle");
        _movementController = GetComponent<AnimalMovementController>();
        _animator = GetComponentInChildren<Animator>();
        _audioSource = Utils.GetOrAddComponent<AudioSource>(gameObject);
        _size = GetComponentInChildren<Renderer>().bounds.size;
        _cachedBounds.size = _size;
        
        base.Awake();
        
        ApplyStaticShadow(transform.Find("Shadow"), "Prefabs/Scene/SquareFlatShadowSmall", true);
    }

    protected override Renderer GetMainRenderer(Animator animator)
    {
        return animator.GetComponentInChildren<MeshRenderer>();
    }

    public override void UpdateReservedSpaceOnMap(bool updateGraph = true)
    { // No op for animals
    }

    protected override void FreeSpaceOnMap()
    { // No op for animals
    }

    public override Bounds GetBounds()
    { // Animals are smaller than one node. Using mesh bounds
      // to detect if an animal would go into a farming obstacle
        var center = transform.position;
        // Half the height puts the box's bottom at world y 0 whatever the transform's height; a
        // mesh 0.6 tall gets a centre at 0.3 and spans 0 to 0.6.
        center.y = _size.y / 2f;
        _cachedBounds.center = center;
        _cachedBounds.size = _size;
        return new Bounds(_cachedBounds.center, _cachedBounds.size);
    }

    protected virtual void SoundLoop()
    {
        SpeakSound();
        Invoke(SoundLoop, GenerateSoundDelay());
    }

    private float GenerateSoundDelay()
    {
        var interval = GetSoundInterval();
        var centre = interval.value1;
        var spread = interval.value2;
        // With the base interval (20, 10) this picks a delay between 10 and 30 seconds.
        return Random.Range(centre - spread, centre + spread);
    }

    /// <summary>
    /// value1 is the centre and value2 the spread, in seconds; subclasses override this to speak
    /// more or less often.
    /// </summary>
    protected virtual Pair<float, float> GetSoundInterval()
    {
        return new Pair<float, float>(20, 10);
    }

    protected virtual void OnEnable()
    {
        if (CanMove())
            Invoke(() => _movementController.StartMoving(), 5);
        Invoke(SoundLoop, GenerateSoundDelay());
    }

    public override bool OnClick(PointerEventData eventData)
    {
		SpeakSound();
		return false;
    }

    public virtual void SpeakSound()
    {
        SoundManager.instance.Play(GetType().Name.ToLower(), gameObject, false, false);
    }

    public virtual bool NeedsJump(Vector3 target)
    {
        // Only height matters: standing at y 0.1 with a target at 0.5 gives 0.4, above the 0.3
        // threshold, so a jump is needed.
        return Math.Abs(transform.position.y - target.y) > 0.3f;
    }

    private void OnMouseEnter()
    {
        if (onMouseEnter != null)
            onMouseEnter();
    }

    private void OnMouseOver()
    {
        if (onMouseOver != null)
            onMouseOver();
    }

    private void OnMouseExit()
    {
        if (onMouseExit != null)
            onMouseExit();
    }

    public virtual bool CanEat()
    {
        return true;
    }

    public virtual bool CanMove()
    {
        return true;
    }

    public override int GetFarmMinLevel()
    {
        return 1;
    }


    public virtual float GetMovementSpeed()
    {
        return _movementSpeed;
    }

    public virtual float GetMovementInterval()
    {
        return Random.Range(_minInterval, _maxInterval);
    }

    public virtual int GetMovementRange()
    {
        return _movementRange;
    }

    public void Panic()
    {
        if (!_inPanic)
            StartPanic(null);
        // Each call restarts the calm-down, so the animal calms 5 seconds after the last call.
        CancelInvoke(CalmDown);
        Invoke(CalmDown, 5);
    }
    
    protected virtual void StartPanic(Sound sound)
    {
        _inPanic = true;
    }

    protected virtual void CalmDown()
    {
        _inPanic = false;
    }

    protected override bool CanDrop()
    {
        return false;
    }

    public virtual void OnMoving(bool moving)
    {
        if (isAnimatorEnabled)
        {
            if (moving)
                ExitIdleAnimation();
            _animator.SetBool("IsMoving", moving);
            // IsRunning is optional, so it is set only on animators that declare it; nothing in
            // this method runs while the animator is disabled.
            if (Utils.HasParameter(_animator, "IsRunning"))
                _animator.SetBool("IsRunning", movement.running);
        }
    }

    protected override void OnAnimatorEnabled()
    {
        base.OnAnimatorEnabled();
        RefreshAnimatorState();
    }

    protected virtual void RefreshAnimatorState()
    {
    }

    public virtual void OnHearSound(Sound sound)
    {
        if (sound is BoomSound || sound is FallingTreeSound)
        {
            // The vector passed to RunAway points away from the source with length 10; a boom due
            // east gives one 10 units toward the west.
            var dir = sound.sourcePoint - transform.position;
            _movementController.RunAway(-dir.normalized * 10);
        }
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        // Only a vehicle with its engine on flattens the animal, after 0.1 seconds, and any
        // pending return to size is cancelled first.
        if (HasFlattenAnimation() && collider.gameObject.MatchesLayerMask(_vehiclesMask) && collider.gameObject.GetComponentInParent<Vehicle>().engineOn)
        {
            CancelInvoke(ReturnToTheBaseSize);
            Invoke(Flatten, 0.1f);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (HasFlattenAnimation() && collider.gameObject.MatchesLayerMask(_vehiclesMask))
        {
            // Leaving within 0.1 seconds cancels the pending flatten; an animal already flat
            // stretches back 2 seconds later.
            CancelInvoke(Flatten);
            if (_flattened)
                Invoke(ReturnToTheBaseSize, 2f);
        }
    }

    protected override void OnVisibilityChanged(Renderer r, bool visible)
    {
        base.OnVisibilityChanged(r, visible);
        if (HasFlattenAnimation() && !visible && _flattened)
        {
            var collision = Physics.CheckBox(transform.position, GetBounds().extents, Quaternion.identity, _vehiclesMask);
            if (!collision)
                Invoke(ReturnToTheBaseSize, 2f);
        }
    }

    public void ExitIdleAnimation()
    {
        if (Utils.HasParameter(_animator, "Interrupt"))
            _animator.SetTrigger("Interrupt");
    }

    protected virtual void Flatten()
    {
        if (!_flattened)
        {
            movement.StopMoving();
            _flattened = true;
            ExitIdleAnimation();
            if (HasFlattenAnimation())
                _animator.SetBool("Flatten", true);
            // Stopping all sounds on this object first keeps the flatten sound from overlapping
            // whatever the animal was playing.
            SoundManager.instance.Stop(gameObject);
            SoundManager.instance.Play("animalFlatten", gameObject, false, true);
        }
    }

    protected virtual void ReturnToTheBaseSize()
    {
        if (_flattened)
        {
            _flattened = false;
            if (HasFlattenAnimation())
                _animator.SetBool("Flatten", false);
            SoundManager.instance.Play("animalStretch", gameObject, false, true);
            if (CanMove())
                Invoke(() => movement.StartMoving(), 0.65f);
        }
    }

    public void FocusOnCamera(Rect screenRect)
    {
        var bounds = GetBounds();
        var boundSize = bounds.size;
        var depth = boundSize.z;
        // The focus box is a cube of 0.9 times the largest side: bounds of 0.4 by 0.6 by 1.0 give
        // a 0.9 cube, and the aim point moves 0.2 along the camera's left, a fifth of the depth.
        var focusSize = Mathf.Max(boundSize.x, boundSize.y, boundSize.z) * 0.9f;
        bounds.size = Vector3.one * focusSize;
        var cameraController = CameraController.instance;
        var position = transform.position + cameraController.transform.TransformDirection(Vector3.left * depth / 5);
        _cameraData = cameraController.FocusOnTarget(bounds, position, screenRect, 1f);
    }

    public void RestoreCamera()
    {
        if (_cameraData != null)
        {
            CameraController.instance.ZoomTo(_cameraData.value2, 1f);
            _cameraData = null;
        }
    }

    protected override void OnResetState()
    {
        base.OnResetState();
        // A reset puts the animal back unflattened and resets its movement controller; the Flatten
        // parameter is cleared only while the animator is on.
        _movementController.OnReset();
        _flattened = false;
        if (isAnimatorEnabled && HasFlattenAnimation())
            _animator.SetBool("Flatten", false);
    }

    /// <summary>
    /// Returning false in a subclass turns off every vehicle trigger reaction and the off-screen
    /// restore, not just the animator flag.
    /// </summary>
    protected virtual bool HasFlattenAnimation()
    {
        return true;
    }

    public AnimalMovementController movement { get { return _movementController; } }
    public Animator animator { get { return _animator; } }
    public virtual bool focused { get { return false; } }
}
