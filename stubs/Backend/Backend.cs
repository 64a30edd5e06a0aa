// Stand-in for the game's server and the client that reaches it. It answers at once, and never while
// Application.internetReachability is NotReachable (the callback just never comes, as with a lost
// request). Players are kept in memory by id. The server's params file is the file named by the environment variable BACKEND_PARAMS_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Backend : MonoBehaviour
{
	public static Backend instance;
	private static readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
	private readonly HashSet<string> _subscriptions = new HashSet<string>();

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	private static bool reachable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	private static string paramsFile
	{
		get
		{
			string file = Environment.GetEnvironmentVariable("BACKEND_PARAMS_FILE");
			return string.IsNullOrEmpty(file) || !File.Exists(file) ? null : file;
		}
	}

	/// <summary>The params file's last-write time in Unix seconds; "0" when there is none.</summary>
	public void GetGameParametersTimestamp(Action<string> callback)
	{
		if (!reachable) return;
		string file = paramsFile;
		callback(file == null ? "0" : new DateTimeOffset(File.GetLastWriteTimeUtc(file)).ToUnixTimeSeconds().ToString());
	}

	/// <summary>The server's clock: this machine's UTC time in ms since 1970.</summary>
	public BackendRequest GetCurrentTime(Action<long> callback)
	{
		if (reachable) callback(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		return new BackendRequest();
	}

	public void GetGameParameters(Action<string> callback)
	{
		if (!reachable) return;
		string file = paramsFile;
		callback(file == null ? null : File.ReadAllText(file));
	}

	private static Player Copy(Player player)
	{
		return (Player) typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(player, null);
	}

	/// <summary>Answers the stored copy of the player, storing the sent one when the id is new.</summary>
	public void StartSession(Player player, Action<Player> callback)
	{
		if (!reachable) return;
		if (!_players.ContainsKey(player.id)) _players[player.id] = Copy(player);
		callback(Copy(_players[player.id]));
	}

	public void UpdatePlayer(Player player, Action<Player> callback)
	{
		if (!reachable) return;
		_players[player.id] = Copy(player);
		callback(Copy(player));
	}

	/// <summary>Subscribes to the player's channel, then calls back.</summary>
	public void Subscribe(string id, Action callback)
	{
		if (!reachable) return;
		_subscriptions.Add(id);
		callback();
	}

	public bool IsSubscribedTo(string id)
	{
		return _subscriptions.Contains(id);
	}

	public void Unsubscribe(string id)
	{
		_subscriptions.Remove(id);
	}

	public void ReportPlayer(Player player, int reason, Action<bool> callback)
	{
		if (!reachable) return;
		Debug.LogFormat("Server: player {0} reported for reason {1}", player.id, reason);
		callback(true);
	}
}

/// <summary>A request in flight; an answered one has no coroutine to wait for.</summary>
public class BackendRequest
{
	public Coroutine coroutine;
}
