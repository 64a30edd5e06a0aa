using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays on a fresh device: its own data folder, network on, and the app closed at the end.</summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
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

	public virtual void Dispose()
	{
		Engine.Quit();
	}
}
