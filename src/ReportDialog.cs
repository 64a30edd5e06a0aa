using System;
using UnityEngine;

/// <summary>
/// Asks why a player is reported; its reason buttons call SelectReason.
/// </summary>
public class ReportDialog : MonoBehaviour
{
	public Action<int> onReason;

	public void SelectReason(int index)
	{
		ObjectPool.Dispose(gameObject, 0f);
		if (onReason != null)
		{
			onReason(index);
		}
	}
}
