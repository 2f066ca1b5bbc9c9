// Stand-in for the Unity engine, not the engine: cameras, renderers, 2D physics and the animator.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic: 2 * orthographicSize / Screen.height world units a pixel.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

		float unitsPerPixel => 2 * orthographicSize / Screen.height;

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var at = transform.position;
			return new Vector3(at.x + (p.x - Screen.width / 2f) * unitsPerPixel, at.y + (p.y - Screen.height / 2f) * unitsPerPixel, at.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var at = transform.position;
			return new Vector3((p.x - at.x) / unitsPerPixel + Screen.width / 2f, (p.y - at.y) / unitsPerPixel + Screen.height / 2f, p.z - at.z);
		}

		internal bool Sees(Vector3 p)
		{
			var s = WorldToScreenPoint(p);
			return s.z > 0 && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}
	}

	public class Renderer : Behaviour
	{
		internal bool wasVisible;
		public bool isVisible => enabled && gameObject.activeInHierarchy && FindObjectsOfType<Camera>().Any(c => c.enabled && c.Sees(transform.position));
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class Sprite : Object
	{
		public Rect rect;
		public float pixelsPerUnit = 100;
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public static class Physics2D
	{
		/// <summary>The first active circle on a layer in the mask that the circle at point touches.</summary>
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
			Object.FindObjectsOfType<CircleCollider2D>().FirstOrDefault(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0
				&& Vector2.Distance(point, c.transform.position) <= radius + c.radius);
	}

	/// <summary>
	/// Plays states by name. events stands for the animation clips' events: for each state, the
	/// times at which the method of that name is called on the object's MonoBehaviours.
	/// </summary>
	public class Animator : Behaviour
	{
		public Dictionary<string, (float time, string method)[]> events = new Dictionary<string, (float, string)[]>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		float stateTime;
		bool begun;

		public string currentState { get; private set; }

		public void Play(string stateName, int layer = -1, float normalizedTime = 0)
		{
			currentState = stateName;
			stateTime = 0;
			begun = false;
		}

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out var value) && value;

		internal void Step(float deltaTime)
		{
			var state = currentState;
			if (state == null || !events.TryGetValue(state, out var clip)) return;
			var from = begun ? stateTime : -1;
			stateTime += deltaTime;
			begun = true;
			foreach (var (time, method) in clip)
				if (from < time && time <= stateTime && state == currentState && gameObject.activeInHierarchy)
					Engine.SendAll(gameObject, method);
		}
	}
}
