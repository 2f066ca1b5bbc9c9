/*
 * Spawns a protestor bubble and a police bubble every appearEvery seconds and removes both once
 * either one's BubbleCheck returns true. Update uses the protestor bubble as the cycle's state:
 * while it is absent the timer runs, and once it exists the pair is polled each frame.
 */
using Managers;
using Objects;
using UnityEngine;

public class BubbleGenerator : MonoBehaviour
{
    private GameManager gameManager;
    /// <summary>
    /// Advances only while no protestor bubble exists and resets to zero when a pair spawns.
    /// </summary>
    private float timer;
    public int scoreIncrease;
    public GameObject bubblePrefab;
    private GameObject protestorBubble;
    private GameObject policeBubble;

    public float appearEvery = 3;

    private void Start()
    {
        // GameManager must sit on this same GameObject, because CreateBubble reads its listener
        // camera.
        gameManager = GetComponent<GameManager>();
    }

    private void Update()
    {
        if (!protestorBubble)
        {
            timer += Time.deltaTime;
            if (timer > appearEvery)
            {
                timer = 0;
                protestorBubble = CreateBubble(BubbleOwner.PROTESTORS);
                var attemptCount = 0;
                do
                {
                    if (!policeBubble) policeBubble = CreateBubble(BubbleOwner.POLICE);
                    // Once attemptCount passes 50, the loop exits and keeps the latest police
                    // bubble, even if its letter or position clashes.
                    if (attemptCount++ > 50) break;
                    if (policeBubble.GetComponent<Bubble>().keyCode ==
                        protestorBubble.GetComponent<Bubble>().keyCode ||
                        Vector2.Distance(policeBubble.transform.position, protestorBubble.transform.position) < 10)
                    {
                        Destroy(policeBubble);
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
            // The non-short-circuit | makes both BubbleCheck calls run every frame.
            if (protestorBubble.GetComponent<Bubble>().BubbleCheck() | policeBubble.GetComponent<Bubble>().BubbleCheck())
            {
                Destroy(protestorBubble);
                Destroy(policeBubble);
                protestorBubble = null;
                policeBubble = null;
            }
        }
    }

    // Made under the wave camera like GameManager's bubbles, with a random letter from a to y.
    private GameObject CreateBubble(BubbleOwner owner)
    {
        var bubble = Instantiate(bubblePrefab, gameManager.listener.camera.transform, false).GetComponent<Bubble>();
        bubble.owner = owner;
        bubble.scoreIncrease = scoreIncrease;
        bubble.keyCode = (KeyCode)Random.Range((int)'a', (int)'z');
        bubble.GetComponentInChildren<TextMesh>().text = bubble.keyCode.ToString();
        // The y value is an integer from -20 to 19, because the integer Random.Range excludes its
        // upper bound.
        bubble.transform.localPosition = new Vector3(-100, Random.Range(-20, 20), 2);
        return bubble.gameObject;
    }
}
