using System;
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// A view in a list: the item it shows, its place, and its named child components.
	/// </summary>
	public class ListItem : DragObject
	{
		public object tagObject;
		public int index;
		public Action<ListItem> onTooltip;
		private Dictionary<string, Component> _cachedComponents = new Dictionary<string, Component>();

		public Badge badge
		{
			get
			{
				return GetComponentInChildren<Badge>(true);
			}
		}

		public T GetCachedComponent<T>(string childName) where T : Component
		{
			Component component;
			if (!_cachedComponents.TryGetValue(childName, out component))
			{
				component = transform.Find(childName).GetComponent<T>();
				_cachedComponents[childName] = component;
			}
			return (T) component;
		}
	}
}
