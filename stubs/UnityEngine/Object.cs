// Stand-in for Unity's object model (UnityEngine.Object, GameObject, components, transforms): only what
// the game's scripts call. Messages (Awake, Start, Update, ...) are found by reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Objects live only in the static roots list and their transforms' children. Awake, OnEnable,
	/// OnDisable and OnDestroy fire at once from Refresh whenever activity, enabling or destruction
	/// changes.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool _destroyed;

		/// <summary>Builds a fresh copy of a prefab loaded with Resources.Load, then activates it.</summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			// The copy is rebuilt from the prefab file, so only a GameObject from Resources.Load
			// can be copied, and changes made to the original are not carried over. Unity, by
			// contrast, clones any object as it stands.
			GameObject copy = Resources.Build(((GameObject) (Object) original)._prefab);
			copy.SetActive(true);
			return (T) (Object) copy;
		}

		private static bool Alive(Object o) { return !(o is null) && !o._destroyed; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) { return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true; }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal readonly List<Component> _components = new List<Component>();
		internal string _prefab;
		private bool _activeSelf = true;
		public int layer;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			roots.Add(this);
			foreach (Type type in components.Where(t => t != typeof(RectTransform)))
				AddComponent(type);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get { return _activeSelf && !_destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal static IEnumerable<GameObject> All()
		{
			return roots.ToList().SelectMany(r => r.Tree());
		}

		internal IEnumerable<GameObject> Tree()
		{
			return new[] { this }.Concat(transform._children.ToList().SelectMany(c => c.gameObject.Tree()));
		}

		private Component Attach(Component component)
		{
			component.gameObject = this;
			_components.Add(component);
			if (component is Transform t) transform = t;
			return component;
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Refresh();
		}

		internal void Refresh()
		{
			foreach (GameObject go in Tree().ToList())
				foreach (Component c in go._components.ToList())
					c.Refresh();
		}

		public Component AddComponent(Type type)
		{
			Component component = Attach((Component) Activator.CreateInstance(type, true));
			component.Refresh();
			return component;
		}

		public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

		public T GetComponent<T>() { return _components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return Tree().Where(g => includeInactive || g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
				if (t.gameObject.GetComponent<T>() is T found) return found;
			return default(T);
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A message no component handles is skipped silently, unlike Unity's default, which
			// logs an error when nothing receives it.
			foreach (Component c in _components.ToList()) c.Send(methodName, value);
		}

		internal void Destroy()
		{
			foreach (GameObject go in Tree().ToList())
			{
				go._destroyed = true;
				foreach (Component c in go._components.ToList()) c.Refresh();
			}
		}
	}

	public class Component : Object
	{
		private static readonly Dictionary<string, MethodInfo> _messages = new Dictionary<string, MethodInfo>();
		private bool _awoken, _on;
		internal bool _started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		internal bool on { get { return _on; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		/// <summary>Sends Awake, OnEnable, OnDisable and OnDestroy as the object's state asks.</summary>
		internal void Refresh()
		{
			bool active = gameObject.activeInHierarchy;
			if (active && !_awoken)
			{
				_awoken = true;
				Send("Awake");
			}
			bool on = active && (!(this is Behaviour b) || b.enabled);
			if (on != _on)
			{
				_on = on;
				Send(on ? "OnEnable" : "OnDisable");
			}
			if (!active && this is MonoBehaviour m) m.StopAllCoroutines();
			if (gameObject._destroyed && !_destroyed)
			{
				_destroyed = true;
				if (_awoken) Send("OnDestroy");
			}
		}

		internal void Send(string message, object value = null)
		{
			string key = GetType().FullName + "." + message;
			if (!_messages.TryGetValue(key, out MethodInfo method))
			{
				for (Type type = GetType(); type != null && method == null; type = type.BaseType)
					method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
				_messages[key] = method;
			}
			if (method == null) return;
			try
			{
				object result = method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
				if (result is IEnumerator routine) ((MonoBehaviour) this).StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; Refresh(); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(routine);
			_coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine != null) coroutine.done = true;
			_coroutines.Remove(coroutine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToList()) StopCoroutine(c);
		}
	}

	/// <summary>Position and hierarchy; this stand-in has no rotation.</summary>
	public class Transform : Component
	{
		internal readonly List<Transform> _children = new List<Transform>();
		private Transform _parent;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			// Parent scale is not applied, unlike Unity, where a parent's scale and rotation
			// change its children's world positions.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 world = position;
			if (_parent == null) GameObject.roots.Remove(gameObject); else _parent._children.Remove(this);
			_parent = parent;
			if (parent == null) GameObject.roots.Add(gameObject); else parent._children.Add(this);
			if (worldPositionStays) position = world;
			gameObject.Refresh();
		}

		public Transform Find(string path)
		{
			Transform found = this;
			foreach (string name in path.Split('/'))
				found = found?._children.FirstOrDefault(c => c.gameObject.name == name);
			return found;
		}

		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }

		public void SetAsLastSibling()
		{
			if (_parent == null) return;
			_parent._children.Remove(this);
			_parent._children.Add(this);
		}

		public Vector3 TransformDirection(Vector3 direction) { return direction; }
	}

	public class RectTransform : Transform
	{
		/// <summary>The rectangle round the pivot, in pixels.</summary>
		public Rect rect = new Rect(-50, -50, 100, 100);
	}

	/// <summary>
	/// Nothing reads this attribute here, unlike Unity, which serializes a private field that
	/// carries it and shows it in the inspector.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}
}
