/*
 * Keeps an animal wandering. StartMoving picks a random point and Walk steps toward it each frame.
 * On arrival, the next StartMoving is scheduled after the animal's interval for as long as CanMove
 * holds. RunAway takes the same path at double speed with running set. Each move first cancels the
 * current walk and any pending restart, so only one walk moves the transform.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Walks the animal to random points within its range, with a pause between walks, and makes it run
/// when it flees.
/// </summary>
public class AnimalMovementController : Handler
{
    private Animal _animal;
    private Coroutine _walk;
    private bool _running;

    private void Awake()
    {
        _animal = GetComponent<Animal>();
    }

    public void StartMoving()
    {
        float angle = Random.Range(0f, 2 * (float) System.Math.PI);
        float distance = Random.Range(0f, _animal.GetMovementRange());
        // The point lies on the flat XZ plane at a uniform random distance; for example, angle π/2
        // and distance 3 give the offset (0, 0, 3).
        Vector3 offset = new Vector3((float) System.Math.Cos(angle), 0, (float) System.Math.Sin(angle)) * distance;
        MoveTo(transform.position + offset, _animal.GetMovementSpeed(), false);
    }

    public void RunAway(Vector3 offset)
    {
        MoveTo(transform.position + offset, _animal.GetMovementSpeed() * 2, true);
    }

    private void MoveTo(Vector3 target, float speed, bool run)
    {
        // Without this, fleeing during a walk would leave two coroutines moving the animal at
        // once.
        OnReset();
        _running = run;
        _walk = StartCoroutine(Walk(target, speed));
    }

    private IEnumerator Walk(Vector3 target, float speed)
    {
        _animal.OnMoving(true);
        while (transform.position != target)
        {
            yield return null;
            transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        }
        _walk = null;
        _running = false;
        _animal.OnMoving(false);
        if (_animal.CanMove())
        {
            Invoke(StartMoving, _animal.GetMovementInterval());
        }
    }

    public void StopMoving()
    {
        // A delegate for the same method and target compares equal, so this finds the StartMoving
        // that Walk queued.
        CancelInvoke(StartMoving);
        if (_walk != null)
        {
            StopCoroutine(_walk);
            _walk = null;
            _running = false;
            _animal.OnMoving(false);
        }
    }

    public void OnReset()
    {
        StopMoving();
    }

    /// <summary>
    /// True only while a RunAway walk is under way.
    /// </summary>
    public bool running
    {
        get { return _running; }
    }
}
