/*
 * Exposes a List<T> to RecyclerAdapter as a count and indexed items, raising onDataSetChanged
 * whenever SetItems replaces the list.
 */
using System.Collections.Generic;

public abstract class ListAdapter<T> : RecyclerAdapter {
	protected List<T> _items;

	public ListAdapter() : this(new List<T>()) {}

	public ListAdapter(List<T> items) {
		_items = items;
	}

	/// <summary>
	/// Stores the caller's list by reference; later edits to it raise no notification.
	/// </summary>
	public void SetItems(List<T> items) {
		_items = items;
		if (onDataSetChanged != null) {
			onDataSetChanged();
		}
	}

	public override int GetCount() {
		return _items.Count;
	}

	public T GetItem(int index) {
		return _items[index];
	}

	public List<T> items {
		get {
			return _items;
		}
	}
}
