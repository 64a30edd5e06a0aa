/*
 * Turns a collection into pooled icon views, binds each view to its item and position, and dims
 * the icon and hides the arrow while dragging is disabled.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PieSliceAdapter<T> : ListAdapter<T>
{
	/// <summary>
	/// No-op default so PrepareView can call it unconditionally.
	/// </summary>
	public System.Action<ListItem> decorator = (a) => { };

	public PieSliceAdapter(System.Collections.IEnumerable items) : base(items.ToList<T> ())
	{
	}

	protected override ListItem CreateView(int position)
	{
		return Utils.GetOrAddComponent<ListItem> (ObjectPool.GetObject<GameObject> (Prefabs.UI_ICONIC_ITEM));
	}

	protected override void PrepareView(int position, ListItem cachedView)
	{
		cachedView.tagObject = _items [position];
		cachedView.index = position;
		cachedView.onEnabledStateChanged = OnEnabledStateChanged;
		cachedView.onTooltip = null;
		cachedView.badge.HideBadges ();
		// Apply the current drag state now, so a reused view loses the previous item's look.
		OnEnabledStateChanged (cachedView);

		decorator (cachedView);
	}

    private void OnEnabledStateChanged(DragObject obj)
    {
		var icon = (obj as ListItem).GetCachedComponent<Image> ("Icon");
		icon.color = obj.dragEnabled ? Color.white : Colors.DISABLED_ITEM;
		(obj as ListItem).GetCachedComponent<Image> ("Arrow").gameObject.SetActive (obj.dragEnabled);
    }
}
