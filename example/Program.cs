// The host's part: builds the scene, runs frames of 1/60 s and reads the player's typed commands
// from standard input, printing after each what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using Objects;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
	public static class Program
	{
		/// <summary>
		/// One frame lasts 1/60 s, so "wait 2" runs Math.Round(2 / (1/60)) = 120 frames, and "wait
		/// 0.5" runs 30.
		/// </summary>
		const float Step = 1 / 60f;

		public static void Main()
		{
			// Invariant culture makes float.Parse read "0.5" with a dot, and makes the printed
			// numbers use dots, whatever the machine's locale is.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			var scene = SceneBuilder.Build();
			// One frame runs before the first print, so every Start and the first Update have run
			// before the screen is shown.
			Engine.Frame(Step);
			Print(scene);
			string line;
			// The loop ends when input runs out or once Application.Quit has set quitRequested.
			while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
			{
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				switch (words.FirstOrDefault())
				{
					case "click" when words.Length == 2:
						// Only buttons on active objects are found, so a button on a hidden screen
						// is reported as missing; if two share a name, the first in hierarchy
						// order wins.
						var button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == words[1]);
						if (button) button.onClick.Invoke();
						else Console.WriteLine("No active button " + words[1]);
						break;
					case "mouse" when words.Length == 3:
						// The mouse position changes without running a frame, so it takes effect
						// at the next frame that a key or wait command runs.
						Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
						break;
					// The parse ignores case, so "escape" and "a" both match; a name that is not a
					// key falls through to the help text.
					case "key" when words.Length == 2 && Enum.TryParse<KeyCode>(words[1], true, out var key):
						// The key is held only for the frame that follows, because each frame
						// clears the input at its end.
						Engine.Press(key);
						Engine.Frame(Step);
						break;
					case "mic" when words.Length == 2:
						Engine.microphoneLevel = float.Parse(words[1]);
						break;
					case "wait" when words.Length == 2:
						// The count stops early if the game asks to quit partway through a wait.
						for (var frames = (int)Math.Round(float.Parse(words[1]) / Step); frames > 0 && !Engine.quitRequested; frames--) Engine.Frame(Step);
						break;
					default:
						Console.WriteLine("Commands: click NAME, mouse X Y, key K (a letter or escape), mic LEVEL, wait SECONDS");
						// Continue skips the print, so an unknown command shows only the help
						// line.
						continue;
				}
				Print(scene);
			}
		}

		static void Print(Scene scene)
		{
			var gm = scene.gameManager;
			// CurrentScreen can be null, and then the screen name prints as empty.
			Console.WriteLine($"--- {Time.time:F2} s: {gm.GameState}, score {gm.Score:F1}, screen {UIManager.Instance.CurrentScreen?.ScreenName}");
			// Texts inside buttons are left out, because the button names are listed on their own
			// line.
			Console.WriteLine("  texts: " + string.Join(", ", Object.FindObjectsOfType<Text>().Where(t => !t.GetComponentInParent<Button>())
				.Select(t => $"{t.name} \"{t.text.Replace("\n", " / ")}\"")));
			Console.WriteLine("  buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name)));
			foreach (var slider in Object.FindObjectsOfType<Slider>()) Console.WriteLine($"  slider {slider.name}: {slider.value:F2}");
			// The wave head and the bubbles are printed only while the listener's object is
			// active; their positions come through the listener's own camera, rounded to whole
			// pixels.
			if (scene.listener.gameObject.activeInHierarchy)
			{
				var camera = scene.listener.camera;
				Console.WriteLine("  wave head at " + Pixel(camera.WorldToScreenPoint(scene.listener.transform.position)));
				foreach (var bubble in Object.FindObjectsOfType<Bubble>())
					Console.WriteLine($"  {bubble.owner} bubble {bubble.keyCode} at {Pixel(camera.WorldToScreenPoint(bubble.transform.position))}");
			}
			foreach (var speech in Object.FindObjectsOfType<BubbleSpeechControl>())
				Console.WriteLine($"  {speech.name}: \"{speech.GetComponent<TextMesh>().text.Replace("\n", " / ")}\"");
			People("crowd", scene.crowdPeople);
			People("police", scene.policePeople);
			foreach (var source in Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying))
				Console.WriteLine($"  playing {source.clip?.name}, volume {source.volume:F2}{(source.loop ? ", looping" : "")}");
		}

		static string Pixel(Vector3 p) => $"({p.x:F0}, {p.y:F0})";

		static void People(string side, Transform group)
		{
			var people = group.GetComponentsInChildren<Animator>();
			if (people.Length == 0) return;
			// People whose animator has no current state are counted under "-".
			var states = people.GroupBy(p => p.currentState ?? "-").Select(g => $"{g.Key} {g.Count()}");
			// People are counted as stepping while their animator's Step bool is set.
			var stepping = people.Count(p => p.GetBool("Step"));
			Console.WriteLine($"  {side}: {people.Length} people at x {group.position.x:F2}: {string.Join(", ", states)}{(stepping > 0 ? $", {stepping} stepping" : "")}");
		}
	}
}
