// Stand-in for Smart Localization's LanguageManager: texts from the TextAsset Localization/Language,
// a JSON object of key to text.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	public class LanguageManager
	{
		private static LanguageManager _instance;
		private readonly Dictionary<string, object> _texts;

		private LanguageManager()
		{
			_texts = (Dictionary<string, object>) MiniJSON.Json.Deserialize(Resources.Load<TextAsset>("Localization/Language").text);
		}

		public static LanguageManager Instance { get { return _instance ?? (_instance = new LanguageManager()); } }

		/// <summary>The text of the key, or null when the key is missing.</summary>
		public string GetTextValue(string key)
		{
			return _texts.TryGetValue(key, out object text) ? (string) text : null;
		}
	}
}
