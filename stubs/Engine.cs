// Stand-in for the Unity engine, not the engine: the frame loop, which the host (the example or a
// test) drives, and the host's side of the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float time, repeat;
		}

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator steps;
			public int frame;
			public float until;
		}

		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static int frame;
		static bool inFrame, atEnd;

		/// <summary>Set by Application.Quit; the host ends its loop.</summary>
		public static bool quitRequested;

		/// <summary>The microphone's input level, 0 to 1.</summary>
		public static float microphoneLevel;

		/// <summary>Holds the key down for the next frame.</summary>
		public static void Press(KeyCode key)
		{
			Input.held.Add(key);
			Input.down.Add(key);
		}

		/// <summary>
		/// No FixedUpdate and no physics step run in a frame here, unlike Unity.
		/// </summary>
		public static void Frame(float deltaTime)
		{
			frame++;
			inFrame = true;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			foreach (var b in Running())
				if (!b.started && Live(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			Broadcast("Update");
			invocations.RemoveAll(i => !i.target);
			foreach (var i in invocations.ToList())
				if (invocations.Contains(i) && Time.time >= i.time)
				{
					if (i.repeat < 0) invocations.Remove(i);
					else i.time += i.repeat;
					Send(i.target, i.method);
				}
			Resume();
			foreach (var animator in Object.FindObjectsOfType<Animator>()) animator.Step(deltaTime);
			Broadcast("LateUpdate");
			foreach (var renderer in Object.FindObjectsOfType<Renderer>())
			{
				var visible = renderer.isVisible;
				if (visible && !renderer.wasVisible) SendAll(renderer.gameObject, "OnBecameVisible");
				renderer.wasVisible = visible;
			}
			atEnd = true;
			Resume();
			atEnd = false;
			foreach (var obj in doomed.ToList()) Kill(obj);
			doomed.Clear();
			// A pressed key counts as held for this one frame only; in Unity, GetKey stays true
			// until the key is released.
			Input.held.Clear();
			Input.down.Clear();
			inFrame = false;
		}

		/// <summary>Destroys every object and sets the clocks and input back, for tests.</summary>
		public static void Reset()
		{
			foreach (var root in roots.ToList()) Kill(root.gameObject);
			doomed.Clear();
			invocations.Clear();
			routines.Clear();
			frame = 0;
			Time.time = Time.timeSinceLevelLoad = Time.deltaTime = 0;
			Input.held.Clear();
			Input.down.Clear();
			Input.mousePosition = Vector3.zero;
			Microphone.End(null);
			microphoneLevel = 0;
			quitRequested = false;
			Cursor.visible = true;
			Random.source = new System.Random(0);
		}

		/// <summary>Every game object, in hierarchy order.</summary>
		internal static IEnumerable<GameObject> GameObjects()
		{
			var stack = new Stack<Transform>(roots.AsEnumerable().Reverse());
			while (stack.Count > 0)
			{
				var t = stack.Pop();
				yield return t.gameObject;
				for (var i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
			}
		}

		static List<MonoBehaviour> Running() => Object.FindObjectsOfType<MonoBehaviour>().ToList();
		static bool Live(MonoBehaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

		static void Broadcast(string message)
		{
			foreach (var b in Running())
				if (b.started && Live(b)) Send(b, message);
		}

		internal static void SendAll(GameObject go, string message)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Send(b, message);
		}

		/// <summary>Calls the method of that name, private too, as Unity's messages do.</summary>
		internal static void Send(MonoBehaviour b, string message)
		{
			if (!messages.TryGetValue((b.GetType(), message), out var method))
			{
				for (var type = b.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					method = type.GetMethod(message, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				messages[(b.GetType(), message)] = method;
			}
			// An exception thrown by a message escapes Frame and stops the rest of the frame,
			// whereas Unity logs it and goes on with the other scripts.
			method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		/// <summary>
		/// Runs Awake and OnEnable for the components of go and its children that have become
		/// active, OnDisable for those that have stopped being active.
		/// </summary>
		internal static void Refresh(GameObject go)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
			{
				var active = go.activeInHierarchy;
				if (active && !b.awoken)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
				if (active && b.enabled && !b.isOn)
				{
					b.isOn = true;
					Send(b, "OnEnable");
				}
				else if (!active && b.isOn) Disable(b);
			}
			foreach (var child in go.transform.children.ToList()) Refresh(child.gameObject);
		}

		static void Disable(MonoBehaviour b)
		{
			b.isOn = false;
			routines.RemoveAll(r => r.owner == b);
			Send(b, "OnDisable");
		}

		static void Kill(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToList()) Kill(child.gameObject);
				foreach (var component in go.components.ToList()) Kill(component);
				roots.Remove(go.transform);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Component component)
			{
				if (component is MonoBehaviour b && b.isOn) Disable(b);
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
		{
			var routine = new Routine { owner = owner, steps = steps };
			if (Advance(routine)) routines.Add(routine);
		}

		/// <summary>Runs the routine to its next yield and notes when it goes on.</summary>
		static bool Advance(Routine routine)
		{
			if (!routine.steps.MoveNext()) return false;
			routine.frame = routine.steps.Current is WaitForEndOfFrame && !(inFrame && !atEnd) ? frame + 1 : frame;
			if (routine.steps.Current is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
			return true;
		}

		static void Resume()
		{
			foreach (var routine in routines.ToList())
			{
				var current = routine.steps.Current;
				var due = current is WaitForEndOfFrame ? atEnd && frame >= routine.frame
					: current is WaitForSeconds ? !atEnd && Time.time >= routine.until
					: !atEnd && frame > routine.frame;
				if (due && routines.Contains(routine) && !Advance(routine)) routines.Remove(routine);
			}
		}
	}
}
