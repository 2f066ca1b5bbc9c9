/*
 * Scores how well the mouse stays on a trail. Each frame the score rises by scoreRate while a
 * collider on trailLayer overlaps a circle around the cursor's world position, and falls
 * otherwise. The score is shown in a UI text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CursorTrailFollow : MonoBehaviour
{
	public int maxScore = 1000;
	public int scoreRate = 1;
	public int score = 0;
	public float radius = 1f;
	public LayerMask trailLayer;
	private Text scoreText;

	public float normalisedScore
	{
		get
		{
			// Not clamped: 250 of 1000 gives 0.25, and a negative score gives a negative value.
			return (float)score / maxScore;
		}
	}

	private void Start()
	{
		scoreText = GameObject.Find("/Canvas/txtScore").GetComponent<Text>();
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(new Vector3(0, 0, 0), radius);
	}


	void Update()
	{
		Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		var overlap = Physics2D.OverlapCircle(point, radius, trailLayer);
		if (!overlap)
		{
			// The score changes once per frame, so its rate over time follows the frame rate.
			score -= scoreRate;
		}
		else {
			score += scoreRate;
		}
		scoreText.text = score.ToString();
	}
}
