using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses prefab instances: a disposed instance is deactivated and handed out again by the next request
/// for its prefab.
/// </summary>
public static class ObjectPool
{
	private static Dictionary<string, List<GameObject>> _pools = new Dictionary<string, List<GameObject>>();
	private static Dictionary<GameObject, string> _prefabs = new Dictionary<GameObject, string>();

	public static T GetObject<T>(string prefab)
	{
		List<GameObject> pool;
		GameObject obj = null;
		if (_pools.TryGetValue(prefab, out pool))
		{
			// Instances destroyed with their scene drop out of the pool.
			pool.RemoveAll(o => o == null);
			obj = pool.Find(o => !o.activeSelf);
		}
		if (obj != null)
		{
			pool.Remove(obj);
			obj.SetActive(true);
		}
		else
		{
			obj = Object.Instantiate(Resources.Load<GameObject>(prefab));
			_prefabs[obj] = prefab;
		}
		return typeof(T) == typeof(GameObject) ? (T) (object) obj : obj.GetComponent<T>();
	}

	public static void GetObjectAsync<T>(string prefab, System.Action<T> callback)
	{
		callback(GetObject<T>(prefab));
	}

	public static void Dispose(GameObject obj, float delay)
	{
		if (delay > 0)
		{
			Utils.GetOrAddComponent<Handler>(obj).Invoke(() => Dispose(obj, 0), delay);
			return;
		}
		obj.SetActive(false);
		string prefab;
		if (_prefabs.TryGetValue(obj, out prefab))
		{
			if (!_pools.ContainsKey(prefab))
			{
				_pools[prefab] = new List<GameObject>();
			}
			_pools[prefab].Add(obj);
		}
	}
}
