/*
 * Builds a random crowd of animated characters from template Animators and lays it out in rows
 * inside this object's unit square. Each frame during play, characters switch at random intervals
 * between idle, fidget, wave and speech-bubble states. Models and views are added to two lists in
 * lockstep, so one index names the same character in both, and rows hold those indexes. InitCrowd
 * must run before anything shows. Stepping replaces the random changes with a "Step" animator flag
 * on everyone.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent( typeof( SpriteRenderer ))]
public class CrowdControl : MonoBehaviour
{
	public List<Animator> peopleTemplates;
	public GameObject bubbleParent;
	public bool pivotLeft = false;
	private List<CharacterModel> peopleModels = new List<CharacterModel>();
	private List<Animator> peopleViews = new List<Animator>();
	/// <summary>
	/// Maps a row number to indexes into peopleViews and peopleModels.
	/// </summary>
	private Dictionary<int, List<int>> rows = new Dictionary<int, List<int>>();
	public bool stepping = false;
	private int crowdRows;
	private int crowdN;
	/// <summary>
	/// Count of bubble templates found at start; bubbles cloned later are appended after them.
	/// </summary>
	private int bubbleTemplatesM;
	private List<BubbleSpeechControl> bubbles = new List<BubbleSpeechControl>();
	public const float AVG_SPRITE_HEIGHT_FACTOR = 1.1f;
	public int minCrowd = 14;
	public int maxCrowd = 20;
	public int minRows = 4;
	public int maxRows = 5;
	public float minSecondsChangeState = 5f;
	public float maxSecondsChangeState = 10f;
	private bool stepped = false;


	void Start()
	{
		var cSpriteRenderer = this.GetComponent<SpriteRenderer>();
		if (cSpriteRenderer)
		{
			// Only this object's sprite is hidden; its transform still defines the area the crowd
			// fills.
			cSpriteRenderer.enabled=false;
		}

		if (bubbleParent)
		{
			bubbles.AddRange(bubbleParent.GetComponentsInChildren<BubbleSpeechControl>());
			bubbleTemplatesM = bubbles.Count;
			for (int i = 0; i < bubbles.Count; i++)
			{
				bubbles[i].gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < peopleTemplates.Count; i++)
		{
			// Templates stay hidden and are only cloned; PlaceCrowd activates the clones.
			peopleTemplates[i].gameObject.SetActive(false);
		}
	}

	public Transform InitCrowd(bool reset = false)
	{
		// A crowd is built once, or again only when reset is requested.
		if (crowdN <= 0 || reset) // populate people the first time around OR new crowd on specific call
		{
			// clear from possibly previous render
			if (reset)
			{
				Clear();
			}

			GenerateCrowd();
			PlaceCrowd();
		}

		// Clones share their templates' parent, so the first view's parent is the crowd root; at
		// least one person is required.
		return peopleViews[0].transform.parent; // is supposed to be the parent transform for all animators

	}

	public void Clear()
	{
		foreach (Animator anim in peopleViews)
		{
			Destroy(anim.gameObject);
		}

		for (int i = 0; i < peopleModels.Count; i++)
		{
			peopleModels[i] = null;
		}
		peopleViews.Clear();
		peopleModels.Clear();
		rows.Clear();
	}

	public void StartStepping()
	{
		this.stepping = true;
		this.stepped = false;
	}

	public void StopStepping()
	{
		this.stepping = false;
		this.stepped = false;
	}

	private void GenerateCrowd()
	{
		// Example: min 14, max 20 and Random.value 0.5 give round(3) + 14 = 17 people; rows are
		// drawn the same way, 4 or 5.
		crowdN = ((int)Mathf.Round(Random.value * (this.maxCrowd - this.minCrowd)) + this.minCrowd);
		this.crowdRows = ((int)Mathf.Round(Random.value * (this.maxRows - this.minRows)) + this.minRows);
		int summedN = 0;

		for (int row = 0; row < this.crowdRows; row++)
		{
			rows.Add(row, new List<int>());
			int n = 0;
			if (row < this.crowdRows - 1) // if not last then random around even N
			{
				// Every row but the last takes about crowdN / rows, plus or minus one: 17 over 4
				// rows is 4.25, so 3 to 5.
				n = ((int)(Mathf.Round((Random.value * 2.0f) - 1 + (float)this.crowdN / this.crowdRows)));
				summedN += n;
			}
			else // fill up last
			{
				// The last row takes the remainder; if earlier rows already used more than crowdN,
				// n is zero or negative and nobody is added.
				n = (this.crowdN - summedN);
			}

			for (int i = 0; i < n; i++)
			{
				int index = Random.Range(0, peopleTemplates.Count);
				Animator template = peopleTemplates[index];
				Animator inst = Object.Instantiate(template, template.transform.parent);
				peopleViews.Add(inst);
				// The view just added and the model added below share this index.
				int pInd = peopleViews.Count - 1;
				rows[row].Add(pInd);

				CharacterModel charM = new CharacterModel();
				charM.charID = pInd;
				charM.templateID = index;
				peopleModels.Add(charM);
			}
		}
	}

	private void PlaceCrowd()
	{
		// Rows run upward from the bottom edge at -0.5 in this object's local space; 4 rows sit at
		// -0.5, -0.25, 0 and 0.25.
		float stepY = 1.0f / this.crowdRows;
		float centerY = -0.5f;
		// The crowd root moves to the right edge, or to the left edge when pivotLeft is set.
		Vector3 parentPos = this.transform.TransformPoint(new Vector3(this.pivotLeft ? -0.5f : 0.5f, 0, 0));

		Transform crowdParent = peopleViews[0].transform.parent;
		crowdParent.position = parentPos;

		for (int row = 0; row < this.crowdRows; row++)
		{
			float stepX = 1.0f / (rows[row].Count + 1);
			float offsetX = -0.5f;
			foreach (int i in rows[row])
			{
				// With 4 people stepX is 0.2, so positions fall near -0.3, -0.1, 0.1 and 0.3, each
				// shifted by up to ±0.04.
				offsetX += stepX + (stepX * 0.4f * (Random.value - 0.5f));

				Vector3 posA = new Vector3(offsetX, centerY + (0.1f * (Random.value - 0.5f)), 0);

				// size around avg sprite height factor (~half sprite height)
				float scale = AVG_SPRITE_HEIGHT_FACTOR + ((Random.value - 0.5f) * 0.1f);

				var anim = peopleViews[i];
				// Converts from this object's local space into the crowd root's space, because
				// children are positioned relative to the root.
				Vector3 localPos = crowdParent.InverseTransformPoint(this.transform.TransformPoint(posA));
				anim.transform.localPosition = localPos;
				anim.transform.localScale = new Vector3(scale, scale, 1);
				anim.transform.rotation = Quaternion.Euler(0, 0, 0);
				CharacterModel chm = peopleModels[i];
				chm.firstPos = localPos;
				anim.gameObject.SetActive(true);
			}
			centerY += stepY;
		}
	}

	// set bubble speech to this character
	private void ActivateBubble(CharacterModel charM, GameObject charA)
	{
		if (this.bubbleTemplatesM <= 0)
			return;

		BubbleSpeechControl activatableBubble = null;
		// There is no break, so the last inactive bubble in the list is chosen.
		foreach (var bub in this.bubbles)
		{
			if (!bub.gameObject.activeSelf)
			{
				activatableBubble = bub;
			}
		}

		if (!activatableBubble)
		{
			// Only the original templates are sampled for cloning, since they occupy the first
			// bubbleTemplatesM entries.
			BubbleSpeechControl emptyBubble = this.bubbles[Random.Range(0, bubbleTemplatesM)];
			activatableBubble = Object.Instantiate(emptyBubble, emptyBubble.transform.parent);
			this.bubbles.Add(activatableBubble);
		}

		if (activatableBubble.isThinkBubble)
		{
			activatableBubble.text = Strings.randomThinkTexts[Random.Range(0, Strings.randomThinkTexts.Count)];
			activatableBubble.Activate(charM, charA.transform);
			activatableBubble.gameObject.SetActive(true);
		}
		else if (Strings.activeChant != string.Empty)
		{
			activatableBubble.text = Strings.activeChant;
			activatableBubble.Activate(charM, charA.transform);
			activatableBubble.gameObject.SetActive(true);
		}
		else {
			// A speech bubble with no active chant text stays hidden.
			activatableBubble.gameObject.SetActive(false);
		}
	}

	private void DeactivateBubble(CharacterModel charM)
	{
		foreach (var bub in this.bubbles)
		{
			// Clears only the first bubble tied to this character.
			if (bub.charID == charM.charID)
			{
				bub.text = string.Empty;
				bub.charID = -1;
				bub.gameObject.SetActive(false);
				break;
			}
		}
	}

	private void UpdateRandomStates()
	{
		for (int i = 0; i < peopleModels.Count; i++)
		{
			CharacterModel charM = peopleModels[i];
			Animator charA = peopleViews[i];
			float shouldBeIn = charM.nextStateChangeTime - Time.timeSinceLevelLoad;
			// Each character is checked every frame but changes only once its scheduled time has
			// passed.
			if (shouldBeIn <= 0)
			{
				if (charM.state == CHARACTER_STATE.VOICE_BUBBLE)
				{
					// Leaving the bubble state hides the bubble before the next state is drawn.
					this.DeactivateBubble(charM);
				}
				// With the default limits, the next change lands 5 to 10 s ahead.
				charM.nextStateChangeTime = Time.timeSinceLevelLoad + this.minSecondsChangeState + Random.value * (this.maxSecondsChangeState - this.minSecondsChangeState);
				charM.state = CharacterModel.RANDOM_STATES[Random.Range(0, CharacterModel.RANDOM_STATES.Length)];

				switch (charM.state)
				{
					case CHARACTER_STATE.IDLE:
						charA.Play("Idle", 0);
						break;
					case CHARACTER_STATE.FIDGETING:
						charA.Play("Fidget", 0);
						break;
					case CHARACTER_STATE.ACTIVE:
						charA.Play("Wave", 0);
						break;
					case CHARACTER_STATE.VOICE_BUBBLE:
						// The bubble state plays no clip, so the previous animation keeps running
						// under the bubble.
						this.ActivateBubble(charM, charA.gameObject);
						break;
					default:
						break;
				}
			}
		}
	}

	void Update()
	{
		// Random behaviour waits until a crowd exists and the game is in its Playing state.
		if (crowdN <= 0 || Managers.GameManager.Instance.GameState != Managers.GameManager.GameStates.Playing)
			return; // no random updates if there are not enough people

		if (stepping)
		{
			if (!stepped)
			{
				foreach (Animator anim in this.peopleViews)
				{
					anim.SetBool("Step", true);
				}
			}
		}
		else {
			// Random state changes pause while stepping.
			this.UpdateRandomStates();
		}
	}
}
