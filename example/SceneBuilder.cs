// The host's part: builds the game's scene as its scene file would hold it, wires the fields and
// the buttons, then activates it, so that every Awake runs before any Start.
using System;
using System.Collections.Generic;
using Managers;
using Objects;
using UI;
using UI.Screens;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// Holds the references that the host reads after the build, so it need not search the
	/// hierarchy for them.
	/// </summary>
	public class Scene
	{
		public GameManager gameManager;
		public Listener listener;
		public AudioManager audio;
		public GameObject canvas;
		public Transform crowdPeople, policePeople;
		public Bubble policeBubble, protesterBubble;
	}

	public static class SceneBuilder
	{
		/// <summary>
		/// One 256-pixel sprite at 100 pixels per unit, which makes it 2.56 units wide, is shared
		/// by every person and bubble.
		/// </summary>
		static readonly Sprite blank = new Sprite { name = "blank", rect = new Rect(0, 0, 256, 256), pixelsPerUnit = 100 };

		public static Scene Build()
		{
			var roots = new List<GameObject>();
			// Each root is created inactive and recorded, so that no Awake runs while the fields
			// are still being wired; the loop at the end activates them all.
			GameObject Root(string name, params Type[] types)
			{
				var go = new GameObject(name, types);
				go.SetActive(false);
				roots.Add(go);
				return go;
			}
			var scene = new Scene();

			var gameObject = Root("GameManager");
			var gm = scene.gameManager = gameObject.AddComponent<GameManager>();
			gm.BubbleScore = 50;
			Set(gm, "PoliceRadius", 5f);
			// The mask 1 << 8 = 256 selects only layer 8, the layer that the Listener object is
			// put on below.
			Set(gm, "trailLayer", (LayerMask)(1 << 8));

			var mainCamera = Root("Main Camera");
			mainCamera.tag = "MainCamera";
			mainCamera.AddComponent<Camera>().orthographicSize = 5;
			mainCamera.transform.position = new Vector3(0, 0, -10);

			// The canvas gets a RectTransform by passing the type to the constructor, since the
			// transform is chosen there.
			var canvas = scene.canvas = Root("Canvas", typeof(RectTransform));
			canvas.AddComponent<UIManager>();
			// Home, HowTo and Credits are nested under the Title screen, while Play and GameOver
			// sit directly under the canvas.
			var title = Screen<TitleBaseScreen>(canvas, "Title", "title").gameObject;
			var home = Screen<TitleHomeScreen>(title, "Home", "title.home").gameObject;
			// Buttons call the GameManager's methods directly through their onClick listeners.
			Button(home, "Play", gm.PrePlay);
			Button(home, "Credits", gm.Credits);
			Button(Screen<HowToScreen>(title, "HowTo", "title.howto").gameObject, "Start", gm.Play);
			Button(Screen<BaseScreen>(title, "Credits", "title.credits").gameObject, "Back", gm.Title);
			var play = Screen<PlayBaseScreen>(canvas, "Play", "play");
			var slider = Child(play.gameObject, "Level").AddComponent<Slider>();
			slider.minValue = -1;
			Set(play, "levelSlider", slider);
			Set(play, "timeText", Text(play.gameObject, "Time", ""));
			var gameOver = Screen<GameOverScreen>(canvas, "GameOver", "gameover");
			Set(gameOver, "WinnerText", Text(gameOver.gameObject, "Winner", ""));
			Set(gameOver, "timeText", Text(gameOver.gameObject, "Time", ""));
			Set(gameOver, "policeSprite", new Sprite { name = "police" });
			Set(gameOver, "protestorSprite", new Sprite { name = "protestors" });
			gameOver.winBackground = Child(gameOver.gameObject, "Background").AddComponent<Image>();
			Button(gameOver.gameObject, "Title", gm.Title);
			var waveTex = Child(canvas, "WaveTex").AddComponent<RawImage>();
			// The wave texture starts fully transparent, with an alpha of 0.
			waveTex.color = new Color(1, 1, 1, 0);
			Set(gm, "WaveTex", waveTex);
			Set(gm, "mouseCursor", Child(canvas, "MouseCursor", typeof(RectTransform)).AddComponent<MouseCursor>());

			var modal = Child(canvas, "ModalPanel").AddComponent<ModalPanel>();
			var panel = Child(modal.gameObject, "Panel");
			Set(modal, "modalPanelObject", panel);
			Set(modal, "title", Text(panel, "Title", ""));
			Set(modal, "message", Text(panel, "Message", ""));
			// The modal's buttons get no listener here, because a null action skips AddListener.
			Set(modal, "yesButton", Button(panel, "Yes", null));
			Set(modal, "noButton", Button(panel, "No", null));
			Set(modal, "cancelButton", Button(panel, "Cancel", null));
			// The panel is hidden only after its children exist, so those children are built under
			// an inactive parent.
			panel.SetActive(false);

			var audio = Root("Audio");
			scene.audio = gm.audioM = audio.AddComponent<AudioManager>();
			Child(audio, "Second Source").AddComponent<AudioSource>();
			gm.audioM.randomClips.Add(Resources.Load<AudioClip>("Sounds/hugs"));
			gm.audioM.randomClips.Add(Resources.Load<AudioClip>("Sounds/friends"));

			var crowdPeople = Root("Crowd People");
			// The area and the people group are separate roots: CrowdControl sits on the area, and
			// its templates are children of the group. The protestors pivot left at x = -4, the
			// police right at x = 4.
			gm.controlCrowd = Crowd(Root("Crowd"), crowdPeople, true, "Protestor 1", "Protestor 2", "Protestor 3");
			gm.controlCrowd.bubbleParent = crowdPeople;
			// Creates a think bubble and a speech bubble under the crowd's people, told apart by
			// isThinkBubble.
			foreach (var think in new[] { true, false })
			{
				var speech = Child(crowdPeople, think ? "Think Bubble" : "Speech Bubble");
				speech.AddComponent<BubbleSpeechControl>().isThinkBubble = think;
				speech.AddComponent<TextMesh>();
			}
			var policePeople = Root("Police People");
			gm.controlPolice = Crowd(Root("Police"), policePeople, false, "Officer 1", "Officer 2");
			scene.crowdPeople = crowdPeople.transform;
			scene.policePeople = policePeople.transform;

			var listenerObject = Root("Listener");
			// Layer 8 matches the GameManager's trailLayer mask of 256.
			listenerObject.layer = 8;
			var listener = scene.listener = listenerObject.AddComponent<Listener>();
			listener.heightFactor = 100;
			listener.speed = 10;
			listener.weight = 0.1f;
			listenerObject.AddComponent<CircleCollider2D>().radius = 3;
			listener.camera = Child(listenerObject, "Wave Camera").AddComponent<Camera>();
			listener.camera.orthographicSize = 55;

			// This holder is not one of the roots, so it stays inactive and its bubbles never run.
			// Each bubble's own activeSelf is still true, so Instantiate makes active clones from
			// them.
			var prefabs = new GameObject("Prefabs");
			prefabs.SetActive(false);
			scene.policeBubble = BubblePrefab(prefabs, "Police Bubble", BubbleOwner.POLICE);
			scene.protesterBubble = BubblePrefab(prefabs, "Protester Bubble", BubbleOwner.PROTESTORS);
			Set(gm, "PoliceBubblePrefab", scene.policeBubble);
			Set(gm, "ProtesterBubblePrefab", scene.protesterBubble);

			// Roots are activated in the order they were created, and each activation wakes and
			// enables its whole tree before the next root is activated.
			foreach (var root in roots) root.SetActive(true);
			return scene;
		}

		/// <summary>
		/// NonPublic is included so that private [SerializeField] fields are found as well as
		/// public ones.
		/// </summary>
		const System.Reflection.BindingFlags Any = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;

		/// <summary>Sets a field, private [SerializeField] ones too, as the scene file does.</summary>
		static void Set(object target, string field, object value)
		{
			var type = target.GetType();
			while (type.GetField(field, Any) == null) type = type.BaseType;
			type.GetField(field, Any).SetValue(target, value);
		}

		static GameObject Child(GameObject parent, string name, params Type[] types)
		{
			var go = new GameObject(name, types);
			// Parenting moves the object out of the root list into the parent's children, and
			// passing false keeps its local position at zero under the parent.
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		static Text Text(GameObject parent, string name, string text)
		{
			var label = Child(parent, name).AddComponent<Text>();
			label.text = text;
			return label;
		}

		static Button Button(GameObject parent, string name, UnityAction onClick)
		{
			var button = Child(parent, name).AddComponent<Button>();
			// Each button gets a child Text named "Label" that shows the button's name; Print
			// leaves these texts out.
			Text(button.gameObject, "Label", name);
			if (onClick != null) button.onClick.AddListener(onClick);
			return button;
		}

		/// <summary>Each screen's animator: its clips' events call the screen's handlers.</summary>
		static T Screen<T>(GameObject parent, string name, string screenName) where T : BaseScreen
		{
			var screen = Child(parent, name).AddComponent<T>();
			screen.ScreenName = screenName;
			var animator = screen.GetComponent<Animator>();
			// A screen going in fires onShowing at once and onShow 0.25 s later, which is 15
			// frames at 1/60 s; going out works the same way with onHiding and onHide.
			animator.events["screen in"] = new[] { (0f, "onShowing"), (0.25f, "onShow") };
			animator.events["screen out"] = new[] { (0f, "onHiding"), (0.25f, "onHide") };
			return screen;
		}

		/// <summary>The sprite marks the crowd's area; the people templates stand in the group.</summary>
		static CrowdControl Crowd(GameObject area, GameObject group, bool pivotLeft, params string[] people)
		{
			// The areas are placed 8 units apart on x at y = -2.5, each scaled 6 by 4.
			area.transform.position = new Vector3(pivotLeft ? -4 : 4, -2.5f, 0);
			area.transform.localScale = new Vector3(6, 4, 1);
			var crowd = area.AddComponent<CrowdControl>();
			crowd.pivotLeft = pivotLeft;
			crowd.peopleTemplates = new List<Animator>();
			foreach (var name in people)
			{
				var person = Child(group, name);
				person.AddComponent<SpriteRenderer>().sprite = blank;
				crowd.peopleTemplates.Add(person.AddComponent<Animator>());
			}
			return crowd;
		}

		static Bubble BubblePrefab(GameObject holder, string name, BubbleOwner owner)
		{
			var go = Child(holder, name);
			var bubble = go.AddComponent<Bubble>();
			bubble.owner = owner;
			// Both owners' bubbles use the "hugs" clip as their sound.
			bubble.sound = Resources.Load<AudioClip>("Sounds/hugs");
			go.AddComponent<SpriteRenderer>().sprite = blank;
			Child(go, "Letter").AddComponent<TextMesh>();
			return bubble;
		}
	}
}
