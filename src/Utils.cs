using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Utils
{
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
}
