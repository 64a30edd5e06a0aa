using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Utils
{
	public const bool DEBUG_MODE = true;
	public const bool BACKEND_LOGS = true;
	public static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Converts a parsed JSON value (long, double, string, bool) to T, e.g. long to int.
	/// </summary>
	public static T Cast<T>(object value)
	{
		if (value == null || value is T)
		{
			return (T) value;
		}
		return (T) Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
	}

	public static string GetSafePersistentDataPath()
	{
		string path = Application.persistentDataPath;
		Directory.CreateDirectory(path);
		return path;
	}

	/// <summary>
	/// Seconds as hours, minutes and seconds, e.g. 3723 gives "1:02:03" and -3723 "-1:02:03".
	/// </summary>
	public static string FormatTime(long seconds)
	{
		TimeSpan span = TimeSpan.FromSeconds(Math.Abs(seconds));
		return string.Format("{0}{1}:{2:00}:{3:00}", seconds < 0 ? "-" : "", (long) span.TotalHours, span.Minutes, span.Seconds);
	}

	public static string GetLocalized(string key)
	{
		return SmartLocalization.LanguageManager.Instance.GetTextValue(key) ?? key;
	}

	/// <summary>
	/// Keeps the first item of each group of items that the comparer counts as the same.
	/// </summary>
	public static IEnumerable<T> Distinct<T>(this IEnumerable<T> items, Func<T, T, bool> comparer)
	{
		List<T> kept = new List<T>();
		foreach (T item in items)
		{
			if (!kept.Exists(k => comparer(k, item)))
			{
				kept.Add(item);
			}
		}
		return kept;
	}

	/// <summary>
	/// Milliseconds since EPOCH.
	/// </summary>
	public static long ToUnixTimestamp(this DateTime time)
	{
		return (long) (time.ToUniversalTime() - EPOCH).TotalMilliseconds;
	}

	public static bool IsEmpty(string text)
	{
		return string.IsNullOrEmpty(text);
	}

	public static T GetOrAddComponent<T>(GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		return component != null ? component : obj.AddComponent<T>();
	}

	/// <summary>
	/// Moves the transform so that its rect lies inside the given rect.
	/// </summary>
	public static void FitInRect(RectTransform transform, Rect rect)
	{
		Vector3 position = transform.position;
		position.x = Mathf.Clamp(position.x, rect.xMin - transform.rect.xMin, rect.xMax - transform.rect.xMax);
		position.y = Mathf.Clamp(position.y, rect.yMin - transform.rect.yMin, rect.yMax - transform.rect.yMax);
		transform.position = position;
	}

	public static List<T> ToList<T>(this IEnumerable items)
	{
		List<T> list = new List<T>();
		foreach (object item in items)
		{
			list.Add((T) item);
		}
		return list;
	}

	/// <summary>
	/// The app's signing signatures; only an Android build has them.
	/// </summary>
	public static string[] GetAndroidSignatures()
	{
		return new string[0];
	}

	public static bool HasParameter(Animator animator, string name)
	{
		return animator.parameters.Any(p => p.name == name);
	}

	public static bool MatchesLayerMask(this GameObject obj, LayerMask mask)
	{
		return (mask.value & (1 << obj.layer)) != 0;
	}
}
