/*
 * Starts draggable and calls onEnabledStateChanged only when dragEnabled really changes, so
 * setting the same value twice notifies only once.
 */
using System;
using UnityEngine;

namespace UI
{
	public class DragObject : MonoBehaviour
	{
		public Action<DragObject> onEnabledStateChanged;
		private bool _dragEnabled = true;

		public bool dragEnabled
		{
			get
			{
				return _dragEnabled;
			}
			set
			{
				if (_dragEnabled == value)
				{
					return;
				}
				_dragEnabled = value;
				if (onEnabledStateChanged != null)
				{
					onEnabledStateChanged(this);
				}
			}
		}
	}
}
