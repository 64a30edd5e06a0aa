using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays on a fresh device: its own data folder, network on, and the app closed at the end.
/// The game's log lines are kept in _log.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly List<string> _log = new List<string>();

	protected GameTest()
	{
		Application.logMessageReceived += OnLog;
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
	}

	/// <summary>Starts the game as the example does.</summary>
	protected static GameController StartGame(float seconds = 1f)
	{
		var game = new GameObject("GameController").AddComponent<GameController>();
		Engine.Run(seconds);
		return game;
	}

	private void OnLog(string condition, string stackTrace, LogType type)
	{
		_log.Add(condition);
	}

	public virtual void Dispose()
	{
		Engine.Quit();
		Application.logMessageReceived -= OnLog;
	}
}
