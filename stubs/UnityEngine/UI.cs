// Stand-in for Unity's camera, canvas, animation and UI graphics (UnityEngine.UI, TextMeshPro): only
// what the game's scripts call. Nothing is drawn.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
	/// <summary>A 2-D orthographic camera looking down +z.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get { return GameObject.All().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public Vector3 ViewportToScreenPoint(Vector3 point)
		{
			return new Vector3(point.x * pixelWidth, point.y * pixelHeight, point.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 offset = (point - transform.position) * (pixelHeight / (2 * orthographicSize));
			return new Vector3(pixelWidth / 2f + offset.x, pixelHeight / 2f + offset.y, point.z - transform.position.z);
		}
	}

	/// <summary>A screen-space canvas covering the screen.</summary>
	public class Canvas : Behaviour
	{
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }
	}

	/// <summary>Every clip plays as a fade: each Graphic under the object goes to alpha 0 over 1 s.</summary>
	public class Animation : Behaviour
	{
		private float _start = -1;

		public bool Play(string clip)
		{
			_start = Time.time;
			Fade(1);
			return true;
		}

		private void Update()
		{
			if (_start < 0) return;
			float alpha = Mathf.Lerp(1, 0, Time.time - _start);
			Fade(alpha);
			if (alpha <= 0) _start = -1;
		}

		private void Fade(float alpha)
		{
			foreach (Graphic graphic in gameObject.Tree().SelectMany(g => g._components.OfType<Graphic>()))
			{
				Color color = graphic.color;
				color.a = alpha;
				graphic.color = color;
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		public string text;
		public int fontSize = 14;
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
	}
}

namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text;
		public float fontSize = 36;
	}
}
