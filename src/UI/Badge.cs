/*
 * Deactivates every direct child while leaving this object itself active.
 */
using UnityEngine;

namespace UI
{
	public class Badge : MonoBehaviour
	{
		public void HideBadges()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(false);
			}
		}
	}
}
