/*
 * Checks toasts, the object pool and the pie-slice adapter on the started game's canvas.
 * ToastMessage.Show reuses pooled toasts, so the tests compare instances and positions across
 * calls. The pool test shows that only disposed objects are handed out again, and the adapter test
 * checks views built through GetView.
 */
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UITests : GameTest
{
	private static ToastMessage ShownToast()
	{
		return UIController.canvas.GetComponentInChildren<ToastMessage>();
	}

	[Fact]
	public void ToastShowsAtTheCentreFadesAndGoesBackToThePool()
	{
		StartGame();
		ToastMessage.Show("Hello");
		ToastMessage toast = ShownToast();
		Assert.Equal("Hello", toast.text);
		Assert.Equal(8, toast.fontSize);
		Assert.Equal(Colors.TEXT_DEFAULT_LIGHT, toast.color);
		// With no position given, the toast sits at the screen centre, 540 by 960.
		Assert.Equal(new Vector3(540, 960, 0.5f), toast.transform.position);
		Engine.Run(1.5f);
		// After 1.5 s it has faded and gone inactive.
		Assert.False(toast.gameObject.activeSelf);
		ToastMessage.Show("Again", new Vector3(1, 1, 10));
		Assert.Same(toast, ShownToast());
		// A world point at (1, 1, 10) lands 192 pixels right of and above the centre.
		Assert.Equal(new Vector3(540 + 192, 960 + 192, 0), toast.transform.position);
		Engine.Run(1.5f);
		ToastMessage.Show("Far", new Vector3(100, 0, 10));
		// A point far to the right is clamped to 50 pixels inside the right edge, at 1080 - 50.
		Assert.Equal(new Vector3(1080 - 50, 960, 0), ShownToast().transform.position);

		ToastMessage bonus = null;
		// The bonus toast keeps the given position and is passed to the callback.
		ToastMessage.ShowBonus("Bonus", new Vector3(300, 400, 0), t => bonus = t);
		Assert.Equal(new Vector3(300, 400, 0), bonus.transform.position);
		Assert.Equal("Bonus", bonus.GetComponentInChildren<TextMeshProUGUI>().text);
		Assert.Equal(8, bonus.fontSize);
	}

	[Fact]
	public void PoolReusesOnlyDisposedInstances()
	{
		StartGame();
		var first = ObjectPool.GetObject<GameObject>(Prefabs.UI_ICONIC_ITEM);
		Assert.NotSame(first, ObjectPool.GetObject<GameObject>(Prefabs.UI_ICONIC_ITEM));
		// The delay keeps the object active until about 1 s has passed.
		ObjectPool.Dispose(first, 1f);
		Assert.True(first.activeSelf);
		Engine.Run(1.1f);
		Assert.False(first.activeSelf);
		// Only after disposal does the pool return the same instance, active again.
		Assert.Same(first, ObjectPool.GetObject<GameObject>(Prefabs.UI_ICONIC_ITEM));
		Assert.True(first.activeSelf);
	}

	[Fact]
	public void AdapterPreparesPooledViewsThatFollowTheDragState()
	{
		StartGame();
		var adapter = new PieSliceAdapter<string>(new[] { "Cheese", "Cookie" });
		Assert.Equal(2, adapter.GetCount());
		Assert.Equal("Cookie", adapter.GetItem(1));
		Assert.Equal(new[] { "Cheese", "Cookie" }, adapter.items);
		var red = new Color(1, 0, 0);
		// The decorator runs on each view built, as the red arrow colour shows.
		adapter.decorator = v => v.GetCachedComponent<Image>("Arrow").color = red;

		// A null second argument makes the adapter build a fresh view.
		ListItem view = adapter.GetView(1, null);
		Assert.Equal("Cookie", view.tagObject);
		Assert.Equal(1, view.index);
		// The badge's first child starts hidden.
		Assert.False(view.badge.transform.GetChild(0).gameObject.activeSelf);
		Assert.Equal(red, view.transform.Find("Arrow").GetComponent<Image>().color);
		Image icon = view.transform.Find("Icon").GetComponent<Image>();
		GameObject arrow = view.transform.Find("Arrow").gameObject;
		// Turning drag off greys the icon and hides the arrow; turning it on restores white and
		// shows the arrow.
		view.dragEnabled = false;
		Assert.Equal(Colors.DISABLED_ITEM, icon.color);
		Assert.False(arrow.activeSelf);
		view.dragEnabled = true;
		Assert.Equal(Color.white, icon.color);
		Assert.True(arrow.activeSelf);

		bool changed = false;
		adapter.onDataSetChanged = () => changed = true;
		// Replacing the items raises onDataSetChanged.
		adapter.SetItems(new List<string> { "Cheese" });
		Assert.True(changed);
		Assert.Equal(1, adapter.GetCount());
	}
}
