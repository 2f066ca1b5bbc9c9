/*
 * Runs one round of the game through the states Title, PrePlay, Playing and GameOver, switching UI
 * screens as it goes. While playing, each frame tests a circle around the mouse against the trail
 * layer: a hit raises Score and a miss lowers it. Score divided by maxScore slides the crowd and
 * police groups and ends the round once it leaves -1..1. When no bubbles are left, a pair of
 * letter bubbles appears after a countdown; holding a bubble's key adds or subtracts its score and
 * clears the pair. PrePlay must run before Play, because UpdateGroupPositions reads the group
 * transforms and halfScreenX that PrePlay sets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Objects;
using UI.Screens;
using UnityEngine;
using UnityEngine.UI;

namespace Managers {
	public class GameManager : MonoBehaviour {
		/// <summary>
		/// Filled lazily by Instance.
		/// </summary>
		private static GameManager _manager;

		/// <summary>
		/// Counts down only while no bubbles exist, so the first pair appears about 3 s into play.
		/// </summary>
		private float bubbleTimeLeft = 3f;
		[SerializeField] private float bubbleInterval = 3f;
		public Listener listener;
		private List<Bubble> Bubbles = new List<Bubble>();
		public int BubbleScore;
		public float Score;

		private float lastDuration;

		/// <summary>
		/// With these defaults the score grows 20 per second on the trail, so normalisedScore
		/// passes 1 after roughly 25 s.
		/// </summary>
		[SerializeField] private int maxScore = 500;
		[SerializeField] private int scoreRate = 20;
		public CrowdControl controlCrowd;
		public CrowdControl controlPolice;
		public AudioManager audioM;
		private Transform crowdGroup;
		[SerializeField] private float PoliceRadius = 1f;
		private Transform policeGroup;
		private float halfScreenX;
		private float PlayStart;

		public GameStates GameState = GameStates.Title;

		[SerializeField] private LayerMask trailLayer;
		public bool isHit = false;
		public Winner LastWinner = Winner.None;
		[SerializeField] private Bubble PoliceBubblePrefab, ProtesterBubblePrefab;
		[SerializeField] private RawImage WaveTex;
		[SerializeField] private MouseCursor mouseCursor;
		public float screenWidth;
		public float screenHeight;

		/// <summary>
		/// Finds the scene's GameManager on first use and throws if there is none.
		/// </summary>
		public static GameManager Instance {
			get {
				if (_manager == null) {
					_manager = FindObjectOfType<GameManager>();
				}
				if (_manager == null) {
					throw new MissingReferenceException(
							"Cannot find Game Manager Object, Game Manager script must be assigned to a game object in the scene.");
				}
				return _manager;
			}
		}

		public float normalisedScore => Score / maxScore;

		/// <summary>
		/// Zero outside GameOver, so GameOver must copy CurrentDuration before it changes the
		/// state.
		/// </summary>
		public float LastDuration => GameState == GameStates.GameOver ? lastDuration : 0;
		public float CurrentDuration => GameState == GameStates.Playing ? Time.time - PlayStart : 0;

		private void Start() {
			UI.UIManager.Instance.ShowScreen("title.home");
			listener = FindObjectOfType<Listener>();
			listener.gameObject.SetActive(false);

			// These are opposite corners of a square 2 * PoliceRadius wide, so the two sizes are
			// that world length measured in screen pixels.
			var leftPoint = new Vector3(-PoliceRadius + 10, -PoliceRadius + 10, 2f);
			var rightPoint = new Vector3(PoliceRadius + 10, PoliceRadius + 10, 2f);
			try {
				var p1InScreen = listener.camera.WorldToScreenPoint(leftPoint);
				var p2InScreen = listener.camera.WorldToScreenPoint(rightPoint);

				screenWidth = p2InScreen.x - p1InScreen.x;
				screenHeight = p2InScreen.y - p1InScreen.y;
			} catch {
				screenWidth = 50f;
				screenHeight = 50f;
			}

			Debug.Log(screenWidth + "," + screenHeight);
		}

		/// <summary>
		/// With a bubble, it only drops it from the list and the caller destroys it; with none, it
		/// destroys and forgets every bubble.
		/// </summary>
		public void ClearBubbles(Bubble b = null) {
			if (b != null) {
				Bubbles.Remove(b);
				return;
			}
			Bubbles.ForEach(bb => { Destroy(bb.gameObject); });
			Bubbles.Clear();
		}

		private void Update() {
			// Escape quits in any state.
			if (Input.GetKeyDown(KeyCode.Escape)) {
				Application.Quit();
			}

			if (GameState != GameStates.Playing) {
				return;
			}

			// A found collider converts to true, so isHit means the mouse circle touches the
			// trail.
			var trail = Physics2D.OverlapCircle(listener.camera.ScreenToWorldPoint(Input.mousePosition),
					PoliceRadius, trailLayer);
			isHit = trail;
			if (!trail) {
				// Off the trail the score falls 10% faster than it rises, e.g. 22 per second
				// against 20.
				Score -= scoreRate * 1.1f * Time.deltaTime;
			} else {
				Score += scoreRate * Time.deltaTime;
			}
			var n = normalisedScore;
			var play = UI.UIManager.Instance.GetCurrentScreen<PlayBaseScreen>();
			if (play) {
				play.SetScore(n);
			}
			UpdateGroupPositions(n, false);
			// The groups are moved before this check, so they also shift on the frame the game
			// ends.
			if (n < -1 || n > 1) {
				GameOver();
				return;
			}
			if (Bubbles.Count == 0) {
				bubbleTimeLeft -= Time.deltaTime;
				if (bubbleTimeLeft < 0f) {
					bubbleTimeLeft = bubbleInterval;
					var pl = Instantiate(PoliceBubblePrefab, listener.camera.transform,
							false);
					var pr = Instantiate(ProtesterBubblePrefab, listener.camera.transform,
							false);
					pl.owner = BubbleOwner.POLICE;
					pr.owner = BubbleOwner.PROTESTORS;

					pl.scoreIncrease = pr.scoreIncrease = BubbleScore;
					// The upper bound is exclusive, so the letters run from a to y; Unity's letter
					// KeyCodes equal the lowercase character codes.
					var r = Random.Range((int)'a', (int)'z');
					var r2 = Random.Range((int)'a', (int)'z');
					pl.name = "Police Bubble - " + (KeyCode)r;
					pr.name = "Protestor Bubble - " + (KeyCode)r2;
					pl.keyCode = (KeyCode)r;
					pr.keyCode = (KeyCode)r2;
					pl.gameObject.GetComponentsInChildren<TextMesh>().ToList().ForEach(t => {
						t.text = pl.keyCode.ToString();
					});
					pr.gameObject.GetComponentsInChildren<TextMesh>().ToList().ForEach(t => {
						t.text = pr.keyCode.ToString();
					});
					pl.transform.localPosition = new Vector3(-100,
							Random.Range(-20, 20),
							2);
					pr.transform.localPosition = new Vector3(-100,
							Random.Range(-20, 20),
							2);
					// Makes up to 50 tries to move the police bubble and give it a new letter
					// while the two share a key or are under 20 units apart; after the last try
					// the placement stands.
					for (var i = 0; i < 50; i++) {
						if (r == r2 || Vector2.Distance(pl.transform.position, pr.transform.position) < 20f) {
							pl.transform.localPosition = new Vector3(-100,
									Random.Range(-20, 20),
									2);
							r = Random.Range((int)'a', (int)'z');
							pl.keyCode = (KeyCode)r;
							pl.gameObject.GetComponentsInChildren<TextMesh>().ToList().ForEach(t => {
								t.text = pl.keyCode.ToString();
							});
						} else
							break;
					}

					Bubbles.AddRange(new[] {pl, pr, });
				}
			} else {
				var cleared = false;
				// Every bubble whose key is held scores in the same frame, and any hit clears the
				// whole pair.
				foreach (var bubble in Bubbles) {
					if (bubble.BubbleCheck()) {
						if (bubble.owner == BubbleOwner.POLICE)
							Score += bubble.scoreIncrease;
						else
							Score -= bubble.scoreIncrease;
						cleared = true;
					}
				}
				if (cleared)
					ClearBubbles();
			}
		}

		private void UpdateGroupPositions(float normalScore, bool first) {
			if (first) {
				var center = Camera.main.ScreenToWorldPoint(Vector3.zero);
				halfScreenX = -center.x;
			}
			var pPos = crowdGroup.position;
			var polPos = policeGroup.position;
			if (first) {
				polPos.x = halfScreenX / 3f;
				pPos.x = -halfScreenX / 3f;
			} else {
				// A positive score puts the target left of centre, e.g. halfScreenX 10 and score
				// 0.5 give -5.
				var targetX = -normalScore * halfScreenX;
				var curDist = Mathf.Abs(polPos.x - pPos.x);
				var crowdTargetDist = Mathf.Abs(targetX - pPos.x);
				var policeTargetDist = Mathf.Abs(targetX - polPos.x);
				// If either group is nearer the target than the two are to each other, both ease
				// toward the mean of their positions and the target. With crowd at -3, police at 3
				// and target 0, both distances are 3, which is under 6.
				if (crowdTargetDist < curDist || policeTargetDist < curDist) {
					var targ = (pPos.x + polPos.x + targetX) / 3f;
					pPos.x = Mathf.Lerp(pPos.x, targ, Time.deltaTime / 2.5f);
					polPos.x = Mathf.Lerp(polPos.x, targ, Time.deltaTime / 2.5f);
				} else if (crowdTargetDist > policeTargetDist) {
					// Otherwise only one group moves, at a fifth of its distance to the target per
					// second.
					polPos.x -= Time.deltaTime * policeTargetDist / 5;
				} else {
					pPos.x += Time.deltaTime * crowdTargetDist / 5;
				}
			}

			crowdGroup.position = pPos;
			policeGroup.position = polPos;
		}

		private void OnDrawGizmos() {
			Gizmos.color = Color.white;
			if (listener == null) return;
			Gizmos.DrawWireSphere(
					listener.camera.ScreenToWorldPoint(Input.mousePosition),
					PoliceRadius);
		}

		public void PlayNewChant() {
			var s = Strings.chantTexts.Keys.ElementAt(Random.Range(0, Strings.chantTexts.Count));
			audioM.StartChanting(s);
			Strings.activeChantClip = s;
			Strings.activeChant = Strings.chantTexts[s];
			// The 23 s delay falls inside the 30 s repeat that Play sets up.
			Invoke("PlayChantEnd", 23f);
		}

		public void PlayChantEnd() {
			if (!Strings.chantEnds.ContainsKey(Strings.activeChantClip))
				return;
			audioM.PlayChantEnd(Strings.chantEnds[Strings.activeChantClip]);
		}

		public void Credits() {
			UI.UIManager.Instance.ShowScreen("title.credits");
		}

		public void Play() {
			StartCoroutine(ShowWave());
			ClearBubbles();
			// GameOver's CancelInvoke stops both this repeat and any pending chant end.
			InvokeRepeating("PlayNewChant", .5f, 30f);
			Score = 0f;
			PlayStart = Time.time;
			listener.gameObject.SetActive(true);
			listener.StartListening();
			GameState = GameStates.Playing;
			LastWinner = Winner.None;
			UI.UIManager.Instance.ShowScreen("play");
			mouseCursor.SetSize();
		}

		public void PrePlay() {
			crowdGroup = controlCrowd.InitCrowd(false);
			policeGroup = controlPolice.InitCrowd(false);
			UpdateGroupPositions(0f, true);

			GameState = GameStates.PrePlay;
			UI.UIManager.Instance.ShowScreen("title.howto");
		}

		public void GameOver() {
			audioM.StopChanting();
			CancelInvoke();
			// Must run while the state is still Playing, since CurrentDuration returns 0
			// otherwise.
			lastDuration = CurrentDuration;
			listener.StopListening();

			GameState = GameStates.GameOver;
			// A score of exactly zero counts as a protester win.
			LastWinner = normalisedScore > 0 ? Winner.Police : Winner.Protester;
			listener.gameObject.SetActive(false);
			UI.UIManager.Instance.ShowScreen("gameover");
			StartCoroutine(HideWave());
		}

		public void Title() {
			listener.StopListening();
			GameState = GameStates.Title;
			UI.UIManager.Instance.ShowScreen("title.home");
			listener.gameObject.SetActive(false);
			LastWinner = Winner.None;
		}

		/// <summary>
		/// Alpha changes by 2 per second, so each fade takes about half a second.
		/// </summary>
		private IEnumerator HideWave() {
			var c = WaveTex.color;
			while (c.a > 0) {
				c.a -= Time.deltaTime * 2;
				WaveTex.color = c;
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator ShowWave() {
			var c = WaveTex.color;
			while (c.a < 1) {
				c.a += Time.deltaTime * 2;
				WaveTex.color = c;
				yield return new WaitForEndOfFrame();
			}
		}

		public enum GameStates {
			Title,
			PrePlay,
			Playing,
			GameOver
		}

		public enum Winner {
			None,
			Police,
			Protester
		}
	}
}
