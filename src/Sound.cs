/*
 * Notifies animals within a sound's range: each Trigger overload ends in the three-argument one,
 * which records source and point, finds colliders on the "Animals" layer, and calls OnHearSound
 * once per distinct Animal until a cap is reached. Subclasses supply the range and may override
 * the cap or the overlap query.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Sound
{
    protected int _layerMask;
    GameObject _source;
    Vector3 _sourcePoint;
    int _hearCount;

    abstract public float GetRange();

    public Sound()
    {
        _layerMask = LayerMask.GetMask("Animals");
    }

    public void Trigger(Vector3 sourcePoint)
    {
        // A sound triggered from a point alone leaves source null.
        Trigger(null, sourcePoint);
    }

    public void Trigger(GameObject source)
    {
        Trigger(source, source.transform.position);
    }

    virtual public void Trigger(GameObject source, Vector3 sourcePoint)
    {
        _hearCount = 0;

        // These are stored before any animal is notified, so OnHearSound can read source and
        // sourcePoint.
        _source = source;
        _sourcePoint = sourcePoint;

        Collider[] colliders = OverlapObjects(sourcePoint);

        int maxHearCount = GetMaxHearCount();
        int count = colliders.Length;
        var heard = new HashSet<Animal>();
        for (int i = 0; i < count; ++i)
        {
            // An animal with several colliders on the layer is found once per collider, but hears
            // the sound and is counted only once.
            var animal = colliders[i].GetComponentInParent<Animal>();
            if (animal != null && heard.Add(animal))
            {
                animal.OnHearSound(this);
                _hearCount++;
            }

            // The cap is checked after each collider, so with a cap of 2 the loop stops right
            // after the second distinct animal hears.
            if (_hearCount >= maxHearCount)
                break;
        }
    }

    virtual protected Collider[] OverlapObjects(Vector3 sourcePoint)
    {
        return Physics.OverlapSphere(sourcePoint, GetRange(), _layerMask);
    }

    virtual protected int GetMaxHearCount()
    {
        return int.MaxValue;
    }

    public GameObject source { get { return _source; } }
    public Vector3 sourcePoint { get { return _sourcePoint; } }
    public int hearCount { get { return _hearCount; } }
}
