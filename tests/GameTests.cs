using System;
using System.IO;
using System.Linq;
using Example;
using Managers;
using Objects;
using UI;
using UI.Screens;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test builds the example's scene and runs its first frame.</summary>
public class GameTests
{
	/// <summary>
	/// Frame length for every step. Run converts seconds to frames with it, e.g. 0.5 s is 30
	/// frames.
	/// </summary>
	const float Step = 1 / 60f;
	readonly Scene scene;
	GameManager gm => scene.gameManager;

	public GameTests()
	{
		// The reset must come before the build so that objects from the previous test are gone.
		// The chant strings are cleared so a chant set by an earlier test can't satisfy this
		// test's assertions.
		Engine.Reset();
		Strings.activeChant = Strings.activeChantClip = "";
		scene = SceneBuilder.Build();
		Engine.Frame(Step);
	}

	static void Run(float seconds)
	{
		// Rounds to whole frames: 0.1 s gives 6 frames and 0.25 s gives 15. Zero or negative
		// seconds run no frame.
		for (var frames = (int)Math.Round(seconds / Step); frames > 0; frames--) Engine.Frame(Step);
	}

	/// <summary>
	/// Invokes onClick directly, so it works even when the button's screen is inactive.
	/// </summary>
	static void Click(string name) => Object.FindObjectsOfType<Button>().Single(b => b.name == name).onClick.Invoke();
	static BaseScreen Screen(string name) => UIManager.Instance.GetScreen<BaseScreen>(name);
	static string Current => UIManager.Instance.CurrentScreen.ScreenName;
	static string Text(string name) => Object.FindObjectsOfType<Text>().Single(t => t.name == name).text;
	static AudioSource[] Playing() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
	static Bubble[] Bubbles() => Object.FindObjectsOfType<Bubble>();
	/// <summary>
	/// Expects exactly one RawImage in the scene, the wave, and reads its alpha.
	/// </summary>
	static float WaveAlpha => Object.FindObjectsOfType<RawImage>().Single().color.a;
	/// <summary>
	/// The listener's world position projected to screen pixels by the listener's own camera, so
	/// the mouse can be put on the wave head.
	/// </summary>
	Vector3 WaveHead => scene.listener.camera.WorldToScreenPoint(scene.listener.transform.position);

	/// <summary>Play, then Start on the how-to screen; the mouse then stays on the wave head.</summary>
	void StartPlay()
	{
		Click("Play");
		Click("Start");
		// The extra frame lets the play screen set up before the head position is read.
		Engine.Frame(Step);
		Input.mousePosition = WaveHead;
	}

	[Fact]
	public void StartShowsTheTitleAndHidesTheListener()
	{
		Assert.Equal("title.home", Current);
		Assert.True(Screen("title.home").gameObject.activeInHierarchy);
		Assert.False(Screen("play").gameObject.activeSelf);
		Assert.False(scene.listener.gameObject.activeSelf);
	}

	[Fact]
	public void ManagersThrowWithoutTheirObjects()
	{
		Engine.Reset();
		// With no scene built, each singleton getter throws rather than returning null.
		Assert.Throws<MissingReferenceException>(() => GameManager.Instance);
		Assert.Throws<MissingReferenceException>(() => UIManager.Instance);
		Assert.Throws<MissingReferenceException>(() => ModalPanel.Instance);
	}

	[Fact]
	public void ShowScreenHidesTheOneBeforeAndTheParentOnlyAfterItsChild()
	{
		UIManager.Instance.ShowScreen("title.howto");
		Run(0.5f);
		Assert.True(Screen("title.howto").gameObject.activeInHierarchy);
		Assert.False(Screen("title.home").gameObject.activeSelf);
		// An unknown screen name leaves the current screen unchanged.
		UIManager.Instance.ShowScreen("nowhere");
		Assert.Equal("title.howto", Current);

		UIManager.Instance.ShowScreen("play");
		// Still active 0.2 s into the transition, gone by 0.3 s. The parent title stays active
		// until its child is hidden, then goes later.
		Run(0.2f);
		Assert.True(Screen("title.howto").gameObject.activeSelf);
		Run(0.1f);
		Assert.False(Screen("title.howto").gameObject.activeSelf);
		Assert.True(Screen("title").gameObject.activeSelf);
		Run(0.3f);
		Assert.False(Screen("title").gameObject.activeSelf);
		Assert.True(Screen("play").gameObject.activeSelf);
	}

	[Fact]
	public void CreditsAndBackToTheTitle()
	{
		Click("Credits");
		Run(0.5f);
		Assert.Equal("title.credits", Current);
		Assert.False(Screen("title.home").gameObject.activeSelf);
		Click("Back");
		Run(0.5f);
		Assert.Equal("title.home", Current);
		Assert.True(Screen("title.home").gameObject.activeInHierarchy);
		Assert.False(Screen("title.credits").gameObject.activeSelf);
	}

	[Fact]
	public void PrePlayPlacesBothCrowdsAndShowsHowTo()
	{
		Click("Play");
		Assert.Equal("title.howto", Current);
		Assert.InRange(scene.crowdPeople.GetComponentsInChildren<Animator>().Length, 14, 20);
		Assert.InRange(scene.policePeople.GetComponentsInChildren<Animator>().Length, 14, 20);
		// With orthographic size 5 on a 1280×720 screen, the half-width is 5·1280/720 ≈ 8.889
		// units. The crowds start at ±2.963, a third of that.
		var third = 5f * 1280 / 720 / 3;
		Assert.Equal(-third, scene.crowdPeople.position.x, 3);
		Assert.Equal(third, scene.policePeople.position.x, 3);
	}

	[Fact]
	public void PlayStartsTheTimerChantListenerWaveAndCursor()
	{
		StartPlay();
		Assert.Equal("play", Current);
		Assert.True(scene.listener.IsActive);
		Assert.Equal(gm.screenWidth, ((RectTransform)Object.FindObjectOfType<MouseCursor>().transform).sizeDelta.x);
		// The chant starts between 0.4 s and 0.6 s after play begins.
		Run(0.4f);
		Assert.Empty(Playing());
		Run(0.2f);
		var chant = Assert.Single(Playing());
		Assert.True(chant.loop);
		Assert.Equal(Strings.activeChantClip, chant.clip.name);
		Assert.Equal(Strings.chantTexts[chant.clip.name], Strings.activeChant);
		Assert.Equal(1, WaveAlpha, 2);
		Run(1.5f);
		// About 2.1 s of play shows as mm:ss "00:02".
		Assert.Equal("00:02", Text("Time"));

		Strings.activeChantClip = "alaska-loop";
		Run(21.4f);
		// After the chant clip is switched to alaska-loop, the non-looping alaska-end is expected
		// to have started within 21.4 s.
		Assert.Contains(Playing(), s => s.clip.name == "alaska-end" && !s.loop);
	}

	[Fact]
	public void TheGroupsAndSliderFollowTheScoreThatTheWaveRaisesAndItsLossLowersFaster()
	{
		StartPlay();
		var crowd = scene.crowdPeople.position.x;
		var police = scene.policePeople.position.x;
		gm.Score = 400;
		Engine.Frame(Step);
		Assert.Equal(gm.normalisedScore, Object.FindObjectOfType<Slider>().value);
		// Target shared by both groups: (crowd + police − normalisedScore·8.889) / 3. Each group
		// moves Step/2.5 of its gap to it per frame. With normalisedScore 0 and crowds at ±2.963,
		// the crowd moves ≈0.0198 units in the frame.
		var mean = (crowd + police - gm.normalisedScore * 5f * 1280 / 720) / 3;
		Assert.Equal(crowd + (mean - crowd) * Step / 2.5f, scene.crowdPeople.position.x, 4);
		Assert.Equal(police + (mean - police) * Step / 2.5f, scene.policePeople.position.x, 4);

		gm.Score = 0;
		Run(1);
		// The mouse on the head gains 20 points a second.
		Assert.Equal(20, gm.Score, 0);
		Input.mousePosition = new Vector3(640, 700, 0);
		Run(1);
		// With the mouse away from the head, the score falls from 20 to −2 in a second, 22 a
		// second.
		Assert.Equal(-2, gm.Score, 0);
	}

	[Fact]
	public void KeyBubblesComeInPairsAndAHeldLetterScoresAndClearsThem()
	{
		StartPlay();
		Run(2.8f);
		// No bubble appears in the first 2.8 s; the first pair is expected 0.3 s later.
		Assert.Empty(Bubbles());
		foreach (var owner in new[] { BubbleOwner.POLICE, BubbleOwner.PROTESTORS })
		{
			Run(0.3f);
			var pair = Bubbles();
			Assert.Equal(2, pair.Length);
			Assert.NotEqual(pair[0].keyCode, pair[1].keyCode);
			var hit = pair.Single(b => b.owner == owner);
			Assert.Equal(hit.keyCode.ToString(), hit.GetComponentInChildren<TextMesh>().text);
			var before = gm.Score;
			Engine.Press(hit.keyCode);
			Engine.Frame(Step);
			// The police bubble's key adds 50, the protestors' subtracts 50, and the wave adds
			// 20·Step in the same frame. From 100 a police hit gives 150.333.
			Assert.Equal(before + (owner == BubbleOwner.POLICE ? 50 : -50) + 20 * Step, gm.Score, 3);
			Assert.Empty(Bubbles());
			Run(2.8f);
		}
		Run(0.3f);
		var missed = Bubbles();
		Run(4);
		// An unpressed pair is expected to be destroyed within 4 s.
		Assert.All(missed, b => Assert.True(b == null));
	}

	[Fact]
	public void PastTheEdgeTheGameEndsWithTheWinnerAndASecondMatchRuns()
	{
		StartPlay();
		Run(1);
		// The wave's 20 a second pushes 499 past the edge within 0.1 s.
		gm.Score = 499;
		Run(0.1f);
		Assert.Equal(GameManager.GameStates.GameOver, gm.GameState);
		Run(1);
		Assert.Equal("gameover", Current);
		Assert.Equal("Police Win!", Text("Winner"));
		Assert.Equal("00:01", Text("Time"));
		Assert.Empty(Playing());
		Assert.True(WaveAlpha <= 0);
		Assert.False(scene.listener.gameObject.activeSelf);

		Click("Title");
		Run(0.5f);
		Assert.Equal("title.home", Current);
		StartPlay();
		Run(1);
		// The second match's chant is at full volume, so no ducking from the first match carries
		// over.
		Assert.Equal(1, Assert.Single(Playing()).volume, 2);
		gm.Score = -499;
		Input.mousePosition = new Vector3(640, 700, 0);
		Run(0.5f);
		// With the mouse off the head, −499 falls past the other edge and the protesters win.
		Assert.Equal(GameManager.Winner.Protester, gm.LastWinner);
		Run(0.5f);
		Assert.Equal("Protestors Win!", Text("Winner"));
	}

	[Fact]
	public void DuringPlayPeopleChangeStatesSpeakAndStep()
	{
		StartPlay();
		BubbleSpeechControl[] speech;
		do Engine.Frame(Step);
		while ((speech = Object.FindObjectsOfType<BubbleSpeechControl>()).Length == 0 && Time.time < 20);
		Assert.NotEmpty(speech);
		var people = scene.crowdPeople.GetComponentsInChildren<Animator>();
		// A null state means that animator has not played any state yet.
		Assert.All(people, p => Assert.Contains(p.currentState, new[] { "Idle", "Fidget", "Wave", null }));
		Assert.Contains(people, p => p.currentState != null);
		Assert.All(speech, s => Assert.True(Strings.randomThinkTexts.Contains(s.text) || s.text == Strings.activeChant));

		gm.Score = 0;
		gm.controlCrowd.StartStepping();
		Run(0.1f);
		Assert.All(people, p => Assert.True(p.GetBool("Step")));
		var states = people.Select(p => p.currentState).ToArray();
		// While stepping, no person changes state for 6 s; StopStepping changes states within 0.1
		// s.
		Run(6);
		Assert.Equal(states, people.Select(p => p.currentState));
		gm.controlCrowd.StopStepping();
		Run(0.1f);
		Assert.NotEqual(states, people.Select(p => p.currentState));

		var group = gm.controlCrowd.InitCrowd(true);
		Run(0.1f);
		// A new crowd replaces the old one, whose people are destroyed.
		Assert.All(people, p => Assert.True(p == null));
		Assert.InRange(group.GetComponentsInChildren<Animator>().Length, 14, 20);
	}

	[Fact]
	public void ChantsTakeOverEndsDuckRandomClipsPlayAndMissingClipsAreLogged()
	{
		var audio = scene.audio;
		audio.StartChanting("6months");
		var start = Time.time;
		while (!Playing().Any(s => audio.randomClips.Contains(s.clip)) && Time.time < start + 31) Engine.Frame(Step);
		Assert.InRange(Time.time - start, 7, 30);

		var first = Playing().Single(s => s.clip.name == "6months");
		Assert.Equal(1, first.volume, 2);
		audio.StartChanting("base");
		var second = Playing().Single(s => s.clip.name == "base");
		Assert.Equal(1, second.volume, 2);
		// Starting a new chant silences and stops the previous one at once.
		Assert.Equal(0, first.volume, 2);
		Assert.False(first.isPlaying);
		audio.PlayChantEnd("alaska-end");
		Assert.Contains(Playing(), s => s.clip.name == "alaska-end" && !s.loop);
		// A chant end ducks the running chant to 1/1.2 ≈ 0.833 of its volume.
		Assert.Equal(1 / 1.2f, second.volume, 2);

		audio.StopChanting();
		Assert.False(second.isPlaying);
		audio.StartChanting("hugs");
		Assert.Equal(1, Playing().Single(s => s.clip.name == "hugs").volume, 2);

		var log = new StringWriter();
		var stdout = Console.Out;
		Console.SetOut(log);
		audio.PlayChantEnd("nowhere");
		audio.StartChanting("nowhere");
		Console.SetOut(stdout);
		// Both a missing end clip and a missing chant log "<name> missing!". Carriage returns are
		// stripped so Windows line endings compare equal.
		Assert.Equal("nowhere missing!\nnowhere missing!\n", log.ToString().Replace("\r", ""));
	}

	[Fact]
	public void TheMicrophoneLiftsTheWaveHeadAndTheWaveCameraFollows()
	{
		StartPlay();
		Run(1);
		var head = scene.listener.transform;
		Assert.Equal(0, head.position.y, 2);
		Engine.microphoneLevel = 0.5f;
		Run(1);
		// A microphone level of 0.5 lifts the head to about 50 units in a second, and the head
		// sits near x = −20.
		Assert.InRange(head.position.y, 49, 51);
		Assert.InRange(head.position.x, -21, -19);
		var camera = scene.listener.camera.transform.position;
		Assert.Equal(head.position.x + 92, camera.x, 3);
		// The wave camera keeps 92 units ahead of the head in x at a fixed height of 45.
		Assert.Equal(45, camera.y);
	}

	[Fact]
	public void TheModalPanelRunsTheChosenEventClosesAndRestoresLabels()
	{
		var ran = "";
		var modal = ModalPanel.Instance;
		// Passing true includes labels on inactive buttons.
		string[] Labels() => modal.GetComponentsInChildren<Text>(true).Where(t => t.name == "Label").Select(t => t.text).ToArray();
		modal.Show("Quit?", "Sure?", "OK", () => ran += "ok");
		// A one-choice modal fills only the first label and shows only the Yes button.
		Assert.Equal(new[] { "OK", "", "" }, Labels());
		Assert.Equal(new[] { "Yes" }, modal.GetComponentsInChildren<Button>().Select(b => b.name));
		Click("Yes");
		Assert.Equal("ok", ran);
		Assert.Empty(modal.GetComponentsInChildren<Button>());
		// Closing hides every button and restores the default labels.
		Assert.Equal(new[] { "Yes", "No", "Cancel" }, Labels());

		foreach (var cancel in new[] { true, false })
		{
			// Escape runs the cancel event when one is given ("c"), otherwise the No event ("n").
			// Escape on the one-choice modal runs nothing, so the total is "okcn".
			modal.Show("Leave?", "Really?", "Y", () => ran += "y", "N", () => ran += "n", "C", cancel ? () => ran += "c" : null);
			Engine.Frame(Step);
			Engine.Press(KeyCode.Escape);
			Engine.Frame(Step);
		}
		modal.Show("Done", "Bye", "OK", () => ran += "k");
		Engine.Frame(Step);
		Engine.Press(KeyCode.Escape);
		Engine.Frame(Step);
		Assert.Equal("okcn", ran);
		Assert.Empty(modal.GetComponentsInChildren<Button>());
	}

	[Fact]
	public void TheCursorFollowsTheMouseAndIsSizedToTheHitCircle()
	{
		// The system cursor is hidden from the first frame.
		Assert.False(Cursor.visible);
		Input.mousePosition = new Vector3(100, 200, 0);
		Engine.Frame(Step);
		var cursor = (RectTransform)Object.FindObjectOfType<MouseCursor>().transform;
		Assert.Equal(100, cursor.position.x);
		Assert.Equal(200, cursor.position.y);
		StartPlay();
		// 10 world units at 2·55/720 units a pixel gives ≈65.45 px, and the cursor is kept square.
		Assert.Equal(10 / (2 * 55 / 720f), cursor.sizeDelta.x, 2);
		Assert.Equal(cursor.sizeDelta.x, cursor.sizeDelta.y, 2);
	}

	[Fact]
	public void EscapeQuits()
	{
		Engine.Press(KeyCode.Escape);
		Engine.Frame(Step);
		// Escape on the title screen requests quitting.
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void TestControlStartsTheFreeTheNippleChant()
	{
		scene.audio.gameObject.AddComponent<TestControl>();
		// One frame after TestControl is added, its chant loops as the only playing source.
		Engine.Frame(Step);
		var chant = Assert.Single(Playing());
		Assert.Equal("freethenipple", chant.clip.name);
		Assert.True(chant.loop);
		Assert.Equal("Free the nipple!", Strings.activeChant);
	}

	[Fact]
	public void CursorTrailFollowScoresOnTheTrailAndShowsIt()
	{
		var text = new GameObject("txtScore").AddComponent<Text>();
		text.transform.SetParent(scene.canvas.transform, false);
		// A radius-0.5 circle at the origin on layer 8, which matches the follower's mask 1 << 8.
		var trail = new GameObject("Trail") { layer = 8 };
		trail.AddComponent<CircleCollider2D>();
		var follow = new GameObject("Follower").AddComponent<CursorTrailFollow>();
		follow.trailLayer = 1 << 8;
		Input.mousePosition = new Vector3(640, 360, 0);
		Run(0.5f);
		// On the trail the score rises one point a frame, 30 in 30 frames.
		Assert.Equal(30, follow.score);
		Input.mousePosition = Vector3.zero;
		Run(0.25f);
		// Off the trail it falls one a frame: 15 frames take 30 to 15. txtScore shows the value.
		Assert.Equal(15, follow.score);
		Assert.Equal("15", text.text);
	}

	[Fact]
	public void BubbleGeneratorMakesPairsThatEitherLetterClears()
	{
		var generator = gm.gameObject.AddComponent<BubbleGenerator>();
		generator.bubblePrefab = scene.policeBubble.gameObject;
		generator.appearEvery = 1;
		StartPlay();
		Run(1.1f);
		var pair = Bubbles().OrderBy(b => b.owner).ToArray();
		Assert.Equal(new[] { BubbleOwner.POLICE, BubbleOwner.PROTESTORS }, pair.Select(b => b.owner));
		Assert.NotEqual(pair[0].keyCode, pair[1].keyCode);
		// The two bubbles of a pair are at least 10 units apart.
		Assert.True(Vector2.Distance(pair[0].transform.position, pair[1].transform.position) >= 10);
		Assert.Equal(pair[1].keyCode.ToString(), pair[1].GetComponentInChildren<TextMesh>().text);
		// Pressing only the protestors' key clears both bubbles.
		Engine.Press(pair[1].keyCode);
		Engine.Frame(Step);
		Assert.Empty(Bubbles());
	}
}
