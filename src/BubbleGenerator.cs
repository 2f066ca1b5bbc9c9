using Managers;
using Objects;
using UnityEngine;

public class BubbleGenerator : MonoBehaviour
{
    private GameManager gameManager;
    private float timer;
    public int scoreIncrease;
    public GameObject bubblePrefab;
    private GameObject protestorBubble;
    private GameObject policeBubble;

    public float appearEvery = 3;

    private void Start()
    {
        gameManager = GetComponent<GameManager>();
    }

    private void Update()
    {
        if (!protestorBubble)
        {
            timer += Time.deltaTime;
            if (timer > appearEvery)
            {
                // Any time past appearEvery is dropped rather than carried into the next interval.
                timer = 0;
                var attemptCount = 0;
                do
                {
                    // Stops after 51 attempts so a frame cannot loop forever.
                    if (attemptCount++ > 50) break;
                    if (policeBubble.GetComponent<Bubble>().keyCode ==
                        protestorBubble.GetComponent<Bubble>().keyCode ||
                        Vector2.Distance(policeBubble.transform.position, protestorBubble.transform.position) < 10)
                    {
                        Destroy(policeBubble);
                        // Destroy only takes effect at the end of the frame, so the field is
                        // cleared here for the while condition to see the bubble as gone and try
                        // again.
                        policeBubble = null;
                    }
                    else
                    {
                        break;
                    }
                } while (!policeBubble);
            }
        }
        else
        {
            // The single | calls BubbleCheck on both bubbles every frame, even when the first
            // already returns true.
            if (protestorBubble.GetComponent<Bubble>().BubbleCheck() | policeBubble.GetComponent<Bubble>().BubbleCheck())
            {
                Destroy(protestorBubble);
                Destroy(policeBubble);
                protestorBubble = null;
                policeBubble = null;
            }
        }
    }
}
