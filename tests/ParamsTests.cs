/*
 * Tests how GameController picks its parameter set: a served file, a cached copy in
 * persistentDataPath, or the bundled set. ServeParams writes a small JSON file and points the
 * BACKEND_PARAMS_FILE environment variable at it. Each test then starts the game and reads
 * ABSENCE_HOURS_LOVE_PENALTY, which is 12 in the served file and 24 in the bundled set, so the
 * value shows which set was used. The constructor records the update and version-error events, and
 * Dispose removes those handlers and the variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ParamsTests : GameTest
{
	private readonly List<GameEvent.Type> _events = new List<GameEvent.Type>();

	public ParamsTests()
	{
		Events.Register(e => _events.Add(e.type), GameEvent.Type.PARAMS_UPDATED, GameEvent.Type.INCOMPATIBLE_VERSION_ERROR);
	}

	private static void ServeParams(int paramsVersion, int gameVersion)
	{
		string file = Path.Combine(Application.persistentDataPath, "server-params.json");
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(file, "{\"General\": {\"PARAMS_VERSION\": {\"value\": " + paramsVersion + "}, \"GAME_VERSION\": {\"value\": " + gameVersion
			+ "}, \"ABSENCE_HOURS_LOVE_PENALTY\": {\"value\": 12}}}");
		Environment.SetEnvironmentVariable("BACKEND_PARAMS_FILE", file);
	}

	private static int penalty { get { return GameController.parameters.GetParam<int>("General", "ABSENCE_HOURS_LOVE_PENALTY", Params.VALUE); } }

	[Fact]
	public void NewerServerParamsAreCachedAndUsedOnTheNextStart()
	{
		// Params version 2 with game version 1 is newer and compatible, so it is applied.
		ServeParams(2, 1);
		StartGame();
		Assert.True(GameController.initialized);
		Assert.Equal(12, penalty);
		Assert.Contains(GameEvent.Type.PARAMS_UPDATED, _events);
		string cache = Path.Combine(Application.persistentDataPath, "params.json");
		// The cache file's first byte is expected to be 0.
		Assert.Equal(0, File.ReadAllBytes(cache)[0]);
		// The stored timestamp is the served file's write time in Unix seconds, kept as a string.
		long timestamp = new DateTimeOffset(File.GetLastWriteTimeUtc(Environment.GetEnvironmentVariable("BACKEND_PARAMS_FILE"))).ToUnixTimeSeconds();
		Assert.Equal(timestamp.ToString(), PlayerPrefs.GetString("paramsTimestamp"));

		Engine.Quit();
		_log.Clear();
		// A bare GameController after the quit must load from the cache and, within a second, must
		// not report new params.
		var game = new GameObject("GameController").AddComponent<GameController>();
		Assert.Contains("Using cached params", _log);
		Assert.Equal(12, penalty);
		Engine.Run(1);
		Assert.DoesNotContain(_log, l => l.StartsWith("New params available"));
	}

	[Fact]
	public void ServerParamsForAnotherGameVersionOrNoNewerVersionKeepTheBundledSet()
	{
		// Game version 2 doesn't match, so the incompatibility event fires and 24 stays.
		ServeParams(2, 2);
		StartGame();
		Assert.Contains(GameEvent.Type.INCOMPATIBLE_VERSION_ERROR, _events);
		Assert.Equal(24, penalty);
		Engine.Quit();

		// A fresh data path, so the cache from the previous start isn't found.
		Application.persistentDataPath += "-equal";
		// An equal params version raises no event and keeps 24, yet params.json is still written.
		ServeParams(1, 1);
		_events.Clear();
		StartGame();
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "params.json")));
		Assert.Empty(_events);
		Assert.Equal(24, penalty);
	}

	[Fact]
	public void UnreachableServerStillStartsOnTheBundledParams()
	{
		ServeParams(2, 1);
		Application.internetReachability = NetworkReachability.NotReachable;
		StartGame();
		Assert.True(GameController.initialized);
		Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "params.json")));
		Assert.Contains("Using bundled params", _log);
		Assert.Equal(24, penalty);
		Assert.Equal("global", Params.GetGeneralGameParam<string>("LEADERBOARD_GLOBAL"));
		// A missing key or column gives the type's default: 0 for int, null for string.
		Assert.Equal(0, GameController.parameters.GetParam<int>("General", "MISSING", Params.VALUE));
		Assert.Null(GameController.parameters.GetParam<string>("General", "LEADERBOARD_GLOBAL", "missing"));
		// Returns the General row whose VALUE column equals 24.
		Assert.Equal(24L, GameController.parameters.GetRow("General", Params.VALUE, 24L)[Params.VALUE]);
		Assert.True(GameController.parameters.HasParam("General", "PARAMS_VERSION", Params.VALUE));
		Assert.False(GameController.parameters.HasParam("General", "PARAMS_VERSION", "missing"));
		Assert.False(GameController.parameters.HasParam("General", "MISSING", Params.VALUE));
	}

	[Fact]
	public void AFailedCacheWriteStillStartsTheGame()
	{
		ServeParams(2, 1);
		// A directory in place of params.json makes the cache write fail; the game still starts on
		// 24 and the timestamp stays "0".
		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "params.json"));
		StartGame();
		Assert.True(GameController.initialized);
		Assert.Equal("0", PlayerPrefs.GetString("paramsTimestamp"));
		Assert.Equal(24, penalty);
	}

	public override void Dispose()
	{
		base.Dispose();
		Events.UnregisterAll(GameEvent.Type.PARAMS_UPDATED, GameEvent.Type.INCOMPATIBLE_VERSION_ERROR);
		Environment.SetEnvironmentVariable("BACKEND_PARAMS_FILE", null);
	}
}
