// Stand-in for Unity's layers, colliders, physics queries, renderers, animator and audio sources: only
// what the game's scripts call. Shapes are axis-aligned boxes; nothing is simulated, drawn or heard.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly List<string> _layers = new List<string> { "Default" };
		public int value;

		/// <summary>Each new layer name gets the next index.</summary>
		public static int NameToLayer(string layerName)
		{
			// An unknown name is added here and gets the next index, unlike Unity, which returns
			// -1 for a layer that is not defined.
			if (!_layers.Contains(layerName)) _layers.Add(layerName);
			return _layers.IndexOf(layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			return layerNames.Aggregate(0, (mask, n) => mask | 1 << NameToLayer(n));
		}

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public class Collider : Component
	{
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
	}

	public static class Physics
	{
		private static IEnumerable<Collider> Colliders(int layerMask)
		{
			return GameObject.All().Where(g => g.activeInHierarchy && (layerMask & 1 << g.layer) != 0).SelectMany(g => g._components.OfType<Collider>());
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders(layerMask).Where(c =>
			{
				Vector3 min = c.bounds.center - c.bounds.extents, max = c.bounds.center + c.bounds.extents;
				var closest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				return Vector3.Distance(closest, position) <= radius;
			}).ToArray();
		}

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
		{
			// The orientation argument is ignored in this stub, unlike Unity, which rotates the
			// box by it.
			return Colliders(layerMask).Any(c => c.bounds.Intersects(new Bounds(center, halfExtents * 2)));
		}
	}

	public class Renderer : Component
	{
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position, size); } }
		/// <summary>Whether a camera sees it; the host sets it.</summary>
		public bool isVisible { get; set; } = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AnimatorControllerParameter
	{
		public string name;
	}

	/// <summary>Keeps the parameters' values; the controller asset itself is art and not modelled.</summary>
	public class Animator : Behaviour
	{
		private readonly Dictionary<string, bool> _values = new Dictionary<string, bool>();
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];

		public void SetBool(string name, bool value) { _values[name] = value; }
		public bool GetBool(string name) { return _values.TryGetValue(name, out bool value) && value; }
		public void SetTrigger(string name) { _values[name] = true; }
	}

	public class AudioSource : Behaviour
	{
		private float _end = -1;
		public AudioClip clip;
		public bool loop;

		public bool isPlaying { get { return _end >= 0 && (loop || Time.time < _end); } }
		public void Play() { _end = Time.time + clip.length; }
		public void Stop() { _end = -1; }
	}
}
