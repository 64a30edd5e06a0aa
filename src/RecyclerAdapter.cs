using UI;

/// <summary>
/// Feeds a list view: how many items there are and a prepared view for each, reusing a cached view
/// when the list hands one back.
/// </summary>
public abstract class RecyclerAdapter {
	public System.Action onDataSetChanged;

	public abstract int GetCount();

	protected abstract ListItem CreateView(int position);

	protected abstract void PrepareView(int position, ListItem cachedView);

	public ListItem GetView(int position, ListItem cachedView) {
		if (cachedView == null) {
			cachedView = CreateView(position);
		}
		PrepareView(position, cachedView);
		return cachedView;
	}
}
