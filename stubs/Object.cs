// Stand-in for the Unity engine, not the engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get => objectName; set => objectName = value; }

		// A destroyed object compares equal to null and converts to false, as in Unity.
		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj) Engine.doomed.Add(obj);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

		/// <summary>
		/// Copies the whole hierarchy of the original and returns the clone's counterpart of what was passed.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			var source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var counterparts = new Dictionary<Object, Object>();
			var clone = source.Clone(null, counterparts);
			clone.name = source.name + "(Clone)";
			clone.transform.SetParent(parent, false);
			if (worldPositionStays) clone.transform.position = source.transform.position;
			clone.SetActive(source.activeSelf);
			return (T)counterparts[original];
		}

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

		/// <summary>Active objects only, in hierarchy order.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object =>
			Engine.GameObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;
		public int layer;
		public string tag = "Untagged";

		public Transform transform { get; }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			// Only a RectTransform named at construction replaces the Transform; Unity also swaps
			// one in when a RectTransform is added later.
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transform);
			Engine.roots.Add(transform);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(required.type.IsInstanceOfType)) AddComponent(required.type);
			var component = (Component)Activator.CreateInstance(type, true);
			Attach(component);
			Engine.Refresh(this);
			return component;
		}

		Component Attach(Component component)
		{
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>This object is always searched; a child only when it is active, unless includeInactive.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>(components.OfType<T>());
			foreach (var child in transform.children.ToList())
				if (includeInactive || child.gameObject.active) found.AddRange(child.gameObject.GetComponentsInChildren<T>(includeInactive));
			return found.ToArray();
		}

		/// <summary>Finds an active object by its path from the root, such as "/Canvas/Text".</summary>
		public static GameObject Find(string path)
		{
			IEnumerable<Transform> level = Engine.roots;
			Transform found = null;
			foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				// Any name is treated as a path from the roots, so "Text" matches only a root
				// object; Unity's Find also matches a bare name at any depth.
				found = level.FirstOrDefault(t => t.name == part && t.gameObject.activeInHierarchy);
				if (found == null) return null;
				level = found.children;
			}
			return found?.gameObject;
		}

		/// <summary>
		/// Copies this object under parent, inactive when it is the root of the copy so that no
		/// Awake runs before every field is copied. Public and [SerializeField] fields are copied.
		/// </summary>
		internal GameObject Clone(Transform parent, Dictionary<Object, Object> counterparts)
		{
			var copy = new GameObject(name, transform.GetType()) { layer = layer, tag = tag };
			copy.transform.SetParent(parent, false);
			copy.active = parent != null && active;
			counterparts[this] = copy;
			foreach (var component in components)
			{
				var twin = component is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
				for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
							field.SetValue(twin, field.GetValue(component));
				counterparts[component] = twin;
			}
			foreach (var child in transform.children.ToList()) child.gameObject.Clone(copy.transform, counterparts);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var found = t.GetComponent<T>();
				if (found != null) return found;
			}
			return default;
		}
	}

	/// <summary>Rotation is kept, not applied.</summary>
	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent => parentTransform;
		List<Transform> siblings => parentTransform == null ? Engine.roots : parentTransform.children;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.TransformPoint(localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			var inParent = localPosition + Vector3.Scale(localScale, point);
			return parent == null ? inParent : parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			var inParent = parent == null ? point : parent.InverseTransformPoint(point);
			return Vector3.Scale(inParent - localPosition, new Vector3(1 / localScale.x, 1 / localScale.y, 1 / localScale.z));
		}

		public void Translate(Vector3 translation) => position += translation;

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			var world = position;
			siblings.Remove(this);
			parentTransform = newParent;
			siblings.Add(this);
			if (worldPositionStays) position = world;
			Engine.Refresh(gameObject);
		}

		public void SetAsLastSibling()
		{
			siblings.Remove(this);
			siblings.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta;

		/// <summary>
		/// The size is written straight into sizeDelta, ignoring anchors; in Unity, sizeDelta
		/// equals the size only when the anchors meet.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal) sizeDelta.x = size;
			else sizeDelta.y = size;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Enabled is a plain field here, so changing it runs neither OnEnable nor OnDisable,
		/// unlike Unity.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, isOn, started;

		public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invocations.Add(new Engine.Invocation { target = this, method = methodName, time = Time.time + time, repeat = repeatRate });
		public void CancelInvoke() => Engine.invocations.RemoveAll(i => i.target == this);
	}
}
