// Stand-in for the Unity engine, not the engine: values, time, input and the small static helpers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		/// <summary>Rotates about z, then x, then y, as Unity does.</summary>
		public static Quaternion Euler(float x, float y, float z)
		{
			double half = Math.PI / 360;
			double cx = Math.Cos(x * half), sx = Math.Sin(x * half), cy = Math.Cos(y * half), sy = Math.Sin(y * half);
			double cz = Math.Cos(z * half), sz = Math.Sin(z * half);
			return new Quaternion {
				x = (float)(sx * cy * cz + cx * sy * sz), y = (float)(cx * sy * cz - sx * cy * sz),
				z = (float)(cx * cy * sz - sx * sy * cz), w = (float)(cx * cy * cz + sx * sy * sz) };
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color(1, 1, 1, 1);
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public enum KeyCode
	{
		/// <summary>
		/// Only Escape and the letters A to Z exist here, with Unity's values; Unity defines many
		/// more keys.
		/// </summary>
		Escape = 27,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	/// <summary>The host sets the mouse and presses keys (Engine.Press).</summary>
	public static class Input
	{
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; set; }
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
	}

	public static class Random
	{
		internal static System.Random source = new System.Random();

		/// <summary>0 to 1, both included.</summary>
		public static float value => source.Next(16777217) / 16777216f;

		/// <summary>The max is excluded.</summary>
		public static int Range(int min, int max) => max > min ? source.Next(min, max) : min;
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static float Round(float f) => MathF.Round(f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is always 1280 by 720 here, whereas Unity reports the real window size.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class Application
	{
		/// <summary>
		/// Quit only sets a flag that the host's loop reads, whereas a Unity player closes.
		/// </summary>
		public static void Quit() => Engine.quitRequested = true;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	/// <summary>Draws nothing: the player never sees gizmos.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public readonly Type type;
		public RequireComponent(Type type) => this.type = type;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		public readonly float min, max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForEndOfFrame { }
}
