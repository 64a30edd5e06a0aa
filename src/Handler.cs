/*
 * Each run is kept as a PendingRun so CancelInvoke can find it by its action and stop its
 * coroutine. RunWhen waits the delay, then checks the condition once a frame. Invoke is RunWhen
 * with a condition that always holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A behaviour that runs actions later, in game time; pending runs stop with the object.
/// </summary>
public class Handler : MonoBehaviour {

	private class PendingRun {
		public Action action;
		public Coroutine routine;
	}

	private List<PendingRun> _pending = new List<PendingRun>();

	public void Invoke(Action action, float delay) {
		RunWhen(action, () => true, delay);
	}

	public void CancelInvoke(Action action) {
		foreach (PendingRun run in _pending.FindAll(r => r.action.Equals(action))) {
			StopCoroutine(run.routine);
			_pending.Remove(run);
		}
	}

	public void RunWhen(Action action, Func<bool> condition, float delay) {
		PendingRun run = new PendingRun { action = action };
		_pending.Add(run);
		run.routine = StartCoroutine(Run(run, condition, delay));
	}

	private IEnumerator Run(PendingRun run, Func<bool> condition, float delay) {
		yield return new WaitForSeconds(delay);
		while (!condition()) {
			yield return null;
		}
		// Removed before the call, so the action can schedule itself again as a fresh run.
		_pending.Remove(run);
		run.action();
	}
}
