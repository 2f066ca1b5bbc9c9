// Stand-in for the Unity engine, not the engine: the UI components and UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();

		/// <summary>A null listener does nothing.</summary>
		public void Invoke()
		{
			foreach (var call in calls.ToList()) call?.Invoke();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	/// <summary>
	/// Unlike Unity's Slider, this one has no onValueChanged event, so setting value notifies no
	/// listeners.
	/// </summary>
	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1;
		[SerializeField] float sliderValue;

		/// <summary>Clamped to minValue..maxValue.</summary>
		public float value { get => sliderValue; set => sliderValue = Math.Clamp(value, minValue, maxValue); }
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class RawImage : Behaviour
	{
		public Color color = Color.white;
	}
}
