/*
 * Holds the game's tuning data as nested dictionaries (sheet name, then row id, then column name,
 * then value) and offers typed lookups over it. On Awake and Reload it parses the bundled JSON
 * resource and the cached remote file, then keeps whichever passes the version check in
 * _currentParams. FetchRemoteParams asks the backend for a timestamp and, when it is newer,
 * downloads the set and caches it on a worker coroutine. It then re-resolves the active set,
 * raising PARAMS_UPDATED when its params version changed and INCOMPATIBLE_VERSION_ERROR when the
 * remote data targets a newer game version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CielaSpike;
using UnityEngine;

public class Params : MonoBehaviour
{
	/// <summary>
	/// Row and column key names used to index the sheets. They must match the keys in the JSON data
	/// exactly, because every lookup is a plain dictionary key comparison.
	/// </summary>
	public static readonly string ID = "id";
	public static readonly string IAP_ID = "iapid";
	public static readonly string PRICE = "price";
	public static readonly string PRICE_INCREASE_FACTOR = "priceincreasefactor";
	public static readonly string CURRENCY = "currency";
	public static readonly string CONSTRUCTION_TIME = "constructiontime";
	public static readonly string UPGRADE_PRICE = "upgradeprice";
	public static readonly string MIN_FARM_LEVEL = "minfarmlevel";
	public static readonly string MIN_ANIMAL_LEVEL = "minanimallevel";
	public static readonly string MAX_LEVEL = "maxlevel";
	public static readonly string LEVEL_BONUS = "levelbonus";
	public static readonly string CAPACITY = "capacity";
	public static readonly string PRODUCTION_TIME = "productiontime";
	public static readonly string EXPERIENCE = "experience";
	public static readonly string SELL_PRICE = "sellprice";

	public static readonly string FED_DECREASE = "feddecrease";
	public static readonly string HEALTH_DECREASE = "healthdecrease";
	public static readonly string HEALTH_RECOVERY = "healthrecoverytime";
	public static readonly string FUN_DECREASE = "fundecrease";
	public static readonly string ENERGY_DECREASE = "energydecrease";
	public static readonly string ENERGY_WARNING_LEVEL = "energywarninglevel";

	public static readonly string INGREDIENTS = "ingredients";

	public static readonly string COUNT = "count";
	public static readonly string VALUE = "value";
	public static readonly string DATE_START = "datestart";
	public static readonly string DATE_END = "dateend";
	public static readonly string BONUS = "bonus";
	public static readonly string BONUS_TYPE = "bonustype";
	public static readonly string BONUS_FEATURE = "bonusfeature";
	public static readonly string DURATION = "duration";
	public static readonly string DISCOUNT = "discount";
	public static readonly string SPAN = "span";
	public static readonly string OLD_PRICE = "oldprice";

	public static readonly string ITEMS = "items";
	public static readonly string OBJECTS = "objects";

	public static readonly string TRESHOLD_ITEMS = "tresholditems";
	public static readonly string NECTAR_CAPACITY = "nectarcapacity";

	public static readonly string GROUP_ID = "groupid";
	public static readonly string GOOGLE_ID = "googleid";
	public static readonly string EVENT = "event";
	public static readonly string RESET_EVENT = "resetevent";
	public static readonly string TYPE = "type";
	public static readonly string TARGET = "target";
	public static readonly string TIME = "time";
	public static readonly string GEMS = "gems";
	public static readonly string TITLE = "title";
	public static readonly string REWARD = "reward";
	public static readonly string DIFFICULTY = "difficulty";
	public static readonly string FREQUENCY = "frequency";
	public static readonly string CATEGORY = "category";
	public static readonly string MIN_VALUE = "minvalue";
	public static readonly string MAX_VALUE = "maxvalue";
	public static readonly string TEMPLATE = "template";
	public static readonly string LEADERBOARD = "leaderboard";
	public static readonly string GOALS = "goals";
	public static readonly string START_DAY = "startday";
	public static readonly string START_TIME = "starttime";

	public static readonly string DESCRIPTION = "description";
	public static readonly string QUEST_DESCRIPTION = "questdescription";
	public static readonly string TASK_DESCRIPTION = "taskdescription";
	public static readonly string TASK_LONG_DESCRIPTION = "tasklongdescription";
	public static readonly string GROUP_DESCRIPTION = "groupdescription";
	public static readonly string POINTS = "points";
	public static readonly string DELAY = "delay";
	public static readonly string QUANTITY_MAX = "quantitymax";
	public static readonly string USES_TUTORIAL_CONTROLLER = "usescontroller";

	public static readonly string DRAW_CHANCE = "drawchance";
	public static readonly string QUALITY = "quality";
	public static readonly string AGILITY = "agility";
	public static readonly string STRENGTH = "strength";
	public static readonly string MAX_MASS = "maxmass";
	public static readonly string MIN_MASS = "minmass";
	public static readonly string CATCHABILITY = "catchability";
	public static readonly string CATCHABILITY_SPEED = "catchabilityspeed";
	public static readonly string MAX_CATCHABILITY_BONUS = "maxcatchabilitybonus";
	public static readonly string MAX_MASS_BONUS = "maxmassbonus";
	public static readonly string MAX_SPEED_BONUS = "maxspeedbonus";

	/// <summary>
	/// Top-level sheet names, passed as the sheet argument to GetSheet, GetRow and GetParam.
	/// </summary>
	public const string SHEET_COLLECTIBLES = "Collectibles";
	public const string SHEET_PRODUCTS = "Products";

	private StateObfuscator _obfuscator = new StateObfuscator(GetObfuscatorKey());
	/// <summary>
	/// Every lookup reads from _currentParams, so Awake must have run before any GetParam or
	/// GetSheet call.
	/// </summary>
	private Dictionary<string, object> _currentParams;
	/// <summary>
	/// Held between FetchRemoteParams and OnRemoteInitComplete. It is invoked once and then
	/// cleared, so a later completion with no new fetch calls nothing.
	/// </summary>
	private Action _remoteInitCallback;

	private static byte[] GetObfuscatorKey() 
	{
		return new byte[] {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07};
	}

	/// <summary>
	/// Always raises PARAMS_UPDATED, unlike ResolveRemoteParams, which raises it only when the
	/// params version number changes.
	/// </summary>
	public void Reload()
	{
		_currentParams = ResolveParameters(LoadBundledParameters(), LoadCachedRemoteParameters());
		Events.Trigger(GameEvent.Type.PARAMS_UPDATED, null);
	}

	/// <summary>
	/// Selects the initial set the same way as Reload but raises no event.
	/// </summary>
	private void Awake()
	{
		_currentParams = ResolveParameters(LoadBundledParameters(), LoadCachedRemoteParameters());
	}

	/// <summary>
	/// Indexes the top level directly, so an unknown sheet name throws KeyNotFoundException rather
	/// than returning null.
	/// </summary>
	public Dictionary<string, object> GetSheet(string sheet)
	{
		return (Dictionary<string, object>) _currentParams[sheet];
	}

	/// <summary>
	/// Unlike GetSheet, a missing row yields null, because TryGetValue leaves rowDictionary null.
	/// </summary>
	public Dictionary<string, object> GetRow(string sheet, string row)
	{
		GetSheet(sheet).TryGetValue(row, out object rowDictionary);
		return (Dictionary<string, object>) rowDictionary;
	}

	/// <summary>
	/// Linear scan that returns the first row whose column value Equals columnValue, or null if
	/// none matches. Equals on boxed values requires the types to agree as well as the values, so a
	/// boxed long 5 does not equal a boxed int 5.
	/// </summary>
	public Dictionary<string, object> GetRow(string sheet, string column, object columnValue)
	{
		foreach (object rowObject in GetSheet(sheet).Values)
		{
			Dictionary<string, object> row = rowObject as Dictionary<string, object>;
			if (row.ContainsKey(column) && row[column].Equals(columnValue))
			{
				return row;
			}
		}
		return null;
	}

	/// <summary>
	/// An unknown sheet throws inside GetSheet, while an unknown row or column returns default(T),
	/// for example 0 for int or null for string.
	/// </summary>
	public T GetParam<T>(string sheet, string row, string column)
	{
		return GetParam<T>(GetSheet(sheet), row, column);
	}

	/// <summary>
	/// Takes an already-fetched sheet, so ExtractVersion can query a parameter set that is not yet
	/// _currentParams. Conversion of the raw JSON value is left to Utils.Cast.
	/// </summary>
	private T GetParam<T>(Dictionary<string, object> sheet, string row, string column)
	{
		if (!sheet.ContainsKey(row))
		{
			return default(T);
		}

		Dictionary<string, object> rowDictionary = (Dictionary<string, object>) sheet[row];
		if (!rowDictionary.ContainsKey(column))
		{
			return default(T);
		}

		return Utils.Cast<T>(rowDictionary[column]);
	}

	/// <summary>
	/// Goes through GetRow, which returns null for a missing row, so only an unknown sheet can
	/// throw here.
	/// </summary>
	public bool HasParam(string sheet, string row, string column)
	{
		Dictionary<string, object> rowDictionary = GetRow(sheet, row);
		return rowDictionary != null && rowDictionary.ContainsKey(column);
	}

	/// <summary>
	/// Reads the Resources asset Data/params. This is the fallback whenever the cached remote set
	/// is missing, unreadable or not newer.
	/// </summary>
	private Dictionary<string, object> LoadBundledParameters()
	{
		TextAsset paramsAsset = Resources.Load<TextAsset>("Data/params");
		return (Dictionary<string, object>) MiniJSON.Json.Deserialize(paramsAsset.text);
	}

	/// <summary>
	/// Any read, decode or parse failure is logged and yields null. ResolveParameters treats null
	/// as version 0, so the bundled set is used.
	/// </summary>
	private Dictionary<string, object> LoadCachedRemoteParameters()
	{
		string file = Utils.GetSafePersistentDataPath() + "/params.json";
		Dictionary<string, object> paramsDictionary = null;
		if (File.Exists(file))
		{
			try
			{
				byte[] bytes = File.ReadAllBytes(file);
				byte[] plainBytes = _obfuscator.Deobfuscate(bytes);
				// Encoding.Default must stay paired with the Encoding.Default.GetBytes call in
				// CacheParams, or the text will not round-trip.
				string paramsString = Encoding.Default.GetString(plainBytes);
				paramsDictionary = (Dictionary<string, object>) MiniJSON.Json.Deserialize(paramsString);
				Debug.Log("Remote params loaded");
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
			}
		}
		else
		{
			// With no cached file the stored timestamp is reset to 0, so CheckForParamsUpdate
			// treats any positive backend timestamp as new and downloads again.
			PlayerPrefs.SetString("paramsTimestamp", "0");
			PlayerPrefs.Save();
		}
		return paramsDictionary;
	}

	/// <summary>
	/// The remote set wins only when its PARAMS_VERSION is strictly greater than the bundled one
	/// and its GAME_VERSION equals this build's number. With bundled 12 and remote 13 for this
	/// build, remote is used; remote 12, or remote 13 for another build, gives bundled. A null
	/// remote reads as version 0 and loses whenever the bundled version is 0 or more.
	/// </summary>
	private Dictionary<string, object> ResolveParameters(Dictionary<string, object> bundledParams, Dictionary<string, object> remoteParams)
	{
		int localGameVersion = GameController.GetVersionNumber();
		int gameVersion = ExtractGameVersion(remoteParams);
		int bundledParamsVersion = ExtractParamsVersion(bundledParams);
		int remoteParamsVersion = ExtractParamsVersion(remoteParams);
		if (remoteParamsVersion > bundledParamsVersion && gameVersion == localGameVersion)
		{
			Debug.Log("Using cached params");
			return remoteParams;
		}
		else
		{
			Debug.Log("Using bundled params");
			return bundledParams;
		}
	}

	private int ExtractParamsVersion(Dictionary<string, object> dict)
	{
		return ExtractVersion(dict, "PARAMS_VERSION");
	}

	private int ExtractGameVersion(Dictionary<string, object> dict)
	{
		return ExtractVersion(dict, "GAME_VERSION");
	}

	/// <summary>
	/// A null dict gives 0. Otherwise the value is read from row paramName, column "value", of the
	/// General sheet. A missing row also gives 0 through GetParam's default.
	/// </summary>
	private int ExtractVersion(Dictionary<string, object> dict, string paramName)
	{
		if (dict == null)
		{
			return 0;
		}

		Dictionary<string, object> sheet = dict["General"] as Dictionary<string, object>;
		return GetParam<int>(sheet, paramName, VALUE);
	}

	/// <summary>
	/// The callback runs once the whole remote check ends, whether or not new data was downloaded.
	/// Calling again before then replaces the earlier callback.
	/// </summary>
	public void FetchRemoteParams(Action callback)
	{
		_remoteInitCallback = callback;
		CheckForParamsUpdate(OnUpdatedParamsAvailable);
	}

	/// <summary>
	/// Completes initialisation with whatever is already cached, so the callback from
	/// FetchRemoteParams still fires.
	/// </summary>
	public void OnBackendUnreachable()
	{
		OnRemoteInitComplete();
	}

	/// <summary>
	/// Common end of every remote path: the no-update branch, the unreachable-backend path and the
	/// end of CacheParams all arrive here.
	/// </summary>
	private void OnRemoteInitComplete()
	{
		ResolveRemoteParams();
		if (_remoteInitCallback != null)
		{
			_remoteInitCallback();
			_remoteInitCallback = null;
		}
	}

	/// <summary>
	/// Re-reads both sources from disk instead of trusting _currentParams, so a file just written
	/// by CacheParams is picked up.
	/// </summary>
	private void ResolveRemoteParams()
	{
		Dictionary<string, object> bundledParams = LoadBundledParameters();
		Dictionary<string, object> remoteParams = LoadCachedRemoteParameters();
		Dictionary<string, object> selectedParams = ResolveParameters(bundledParams, remoteParams);

		int remoteGameVersion = ExtractGameVersion(remoteParams);
		int localGameVersion = GameController.GetVersionNumber();
		// The same mismatch makes ResolveParameters reject the remote data, so the bundled params
		// stay active while this event is raised.
		if (remoteGameVersion > localGameVersion)
		{
			Events.Trigger(GameEvent.Type.INCOMPATIBLE_VERSION_ERROR, null);
		}

		// The old version is read before _currentParams is replaced. The event fires only on a
		// change, such as 12 to 13, and not when the same set is reloaded.
		int prevParamsVersion = ExtractParamsVersion(_currentParams);
		int newParamsVersion = ExtractParamsVersion(selectedParams);
		_currentParams = selectedParams;

		if (prevParamsVersion != newParamsVersion)
		{
			Events.Trigger(GameEvent.Type.PARAMS_UPDATED, null);	
		}
	}

	/// <summary>
	/// Passes the result to callback only when the backend timestamp is strictly newer than the
	/// stored one; otherwise it completes initialisation at once. An unparsable reply becomes 0
	/// through TryParse, so it never triggers a download.
	/// </summary>
	private void CheckForParamsUpdate(Action<string> callback)
	{
		Debug.Log("Checking for params update");
		Backend.instance.GetGameParametersTimestamp((string result) => 
		{
			long prevTimestamp = 0;
			long.TryParse(PlayerPrefs.GetString("paramsTimestamp", "0"), out prevTimestamp);
			long newTimestamp = 0;
			long.TryParse(result, out newTimestamp);

			if (newTimestamp > prevTimestamp)
			{
				Debug.LogFormat("New params available with version {0}, current version is {1}", newTimestamp, prevTimestamp);
				// The raw result string, not the parsed number, travels on and is later stored as
				// the new paramsTimestamp.
				callback(result);
			}
			else
			{
				OnRemoteInitComplete();
			}
		});
	}

	/// <summary>
	/// The version string is carried into CacheParams, so the timestamp is written only together
	/// with the file it describes.
	/// </summary>
	private void OnUpdatedParamsAvailable(string version)
	{
		Backend.instance.GetGameParameters((string data) =>
		{
			string file = Utils.GetSafePersistentDataPath() + "/params.json";	
			// StartCoroutineAsync runs CacheParams off the Unity main thread, so encoding and
			// writing the file do not block a frame.
			this.StartCoroutineAsync(CacheParams(file, data, version));
		});
	}

	private IEnumerator CacheParams(string path, string data, string version)
	{
		yield return null;
		byte[] bytes = Encoding.Default.GetBytes(data);
		bytes = _obfuscator.Obfuscate(bytes, StateObfuscator.ObfuscatorType.XOR);
		bool written = false;
		try
		{
			File.WriteAllBytes(path, bytes);
			written = true;
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
		// PlayerPrefs and the events raised from OnRemoteInitComplete need the Unity main thread.
		// The timestamp is stored only after the file is written, so a failed write never marks
		// that version as cached, and initialisation still completes.
		yield return Ninja.JumpToUnity;
		if (written)
		{
			PlayerPrefs.SetString("paramsTimestamp", version);
			PlayerPrefs.Save();
			Debug.Log("New params cached locally");
		}
		OnRemoteInitComplete();
	}

	/// <summary>
	/// Static shortcut that reads row paramName, column "value", of the General sheet in
	/// GameController.parameters, giving default(T) when the row is missing.
	/// </summary>
	public static T GetGeneralGameParam<T>(string paramName)
	{
		return GameController.parameters.GetParam<T>("General", paramName, VALUE);
	}
}
