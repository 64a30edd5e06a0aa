// Stand-in for the game's server and the client that reaches it. It answers at once, and never while
// Application.internetReachability is NotReachable (the callback just never comes, as with a lost
// request). The server's params file is the file named by the environment variable BACKEND_PARAMS_FILE.
using System;
using System.IO;
using UnityEngine;

public class Backend : MonoBehaviour
{
	public static Backend instance;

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
}

/// <summary>A request in flight; an answered one has no coroutine to wait for.</summary>
public class BackendRequest
{
	public Coroutine coroutine;
}
