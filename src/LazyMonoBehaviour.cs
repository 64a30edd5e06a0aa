using System.Collections;
using UnityEngine;

/// <summary>
/// A behaviour that sets itself up only once the game is initialized.
/// </summary>
public class LazyMonoBehaviour : MonoBehaviour
{
	private IEnumerator Start()
	{
		while (!GameController.initialized)
		{
			yield return null;
		}
		OnGameInitialized();
	}

	protected virtual void OnGameInitialized()
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
