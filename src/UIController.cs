using UnityEngine;

/// <summary>
/// The UI root: its screen-space canvas and the dialogs and alerts shown on it.
/// </summary>
public class UIController : MonoBehaviour
{
	public static UIController instance;
	public static Canvas canvas;

	private void Awake()
	{
		instance = this;
		canvas = GetComponent<Canvas>();
	}

	/// <summary>
	/// The canvas is screen-space, so a canvas point is the world point's screen point.
	/// </summary>
	public static Vector3 WorldToCanvasPoint(Vector3 world, Canvas canvas)
	{
		Vector3 point = Camera.main.WorldToScreenPoint(world);
		point.z = 0;
		return point;
	}

	public static Sprite GetSprite(string name)
	{
		return Resources.Load<Sprite>(name);
	}

	public void ShowReportDialog(System.Action<int> onReason)
	{
		ReportDialog dialog = ObjectPool.GetObject<ReportDialog>("Prefabs/UI/ReportDialog");
		dialog.transform.SetParent(canvas.transform, false);
		dialog.onReason = onReason;
	}

	public void ShowOfflineAlert()
	{
		ToastMessage.Show(Utils.GetLocalized("UI.OfflineAlert"));
	}
}
