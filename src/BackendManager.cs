/*
 * Polls reachability every frame and calls each observer's matching method only when the result
 * differs from the last one. The server counts as available when the device has network and a
 * Backend instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Watches whether the server can be reached and tells its observers when that changes.
/// </summary>
public class BackendManager : MonoBehaviour
{
	public static BackendManager instance;

	private List<BackendObserver> _observers = new List<BackendObserver>();
	/// <summary>
	/// Null until the first Update, so observers always hear the starting state once.
	/// </summary>
	private bool? _available;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public static bool IsBackendAvailable
	{
		get
		{
			return instance != null && instance.IsServerAvailable();
		}
	}

	public NetworkReachability networkReachability
	{
		get
		{
			return Application.internetReachability;
		}
	}

	public bool IsServerAvailable()
	{
		return networkReachability != NetworkReachability.NotReachable && Backend.instance != null;
	}

	public void AddObserver(BackendObserver observer)
	{
		_observers.Add(observer);
	}

	private void Update()
	{
		bool available = IsServerAvailable();
		if (_available == available)
		{
			return;
		}
		_available = available;
		// Iterates a copy so an observer may add observers while it is being notified.
		foreach (BackendObserver observer in _observers.ToArray())
		{
			if (available)
			{
				observer.OnBackendAvailable();
			}
			else
			{
				observer.OnBackendUnreachable();
			}
		}
	}
}
