/*
 * Drives this object's height from microphone loudness while scrolling it left at a fixed speed,
 * with a camera trailing at a fixed offset. StartListening sets IsActive, so the next Update
 * starts recording. Each later frame reads only the samples recorded since the last read, averages
 * their magnitude, smooths the result and sets y. StopListening and disabling end the recording.
 */
using UnityEngine;

public class Listener : MonoBehaviour
{
	[SerializeField]
	public float heightFactor;
	[SerializeField]
	public float speed;
	[SerializeField]
	[Range(0.001f, 1f)]
	public float weight;
	public Camera camera;
	private AudioSource audio;
	private string device;
	private int lastpos;
	private float lastVal;
	private int count;
	public bool IsActive;

	// Use this for initialization
	void Start()
	{
		audio = gameObject.AddComponent<AudioSource>();
		// Uses the first microphone; indexing an empty device array throws when none is connected.
		device = Microphone.devices[0];
		camera = GetComponentInChildren<Camera>();
	}

    private void OnDisable()
    {
		Microphone.End(device);
	}

    // Update is called once per frame
    void Update()
	{
		if (IsActive)
		{
			if (!Microphone.IsRecording(device))
			{
				// Records a non-looping 10 s clip; once it fills, recording ends and the next
				// frame starts a fresh one with the read position reset to 0.
				audio.clip = Microphone.Start(device, false, 10, 250000);
				lastpos = 0;
				count = 0;
			}
			else
			{
				var pos = Microphone.GetPosition(device);
				if (pos != 0 && pos != lastpos)
				{
					var data = new float[pos - lastpos];
					count += pos - lastpos;

					audio.clip.GetData(data, lastpos);
					lastpos = pos;
					var average = 0f;

					for (var i = 0; i < data.Length; i++)
					{
						average += Mathf.Abs(data[i]);
					}

					average /= data.Length;
					// Exponential smoothing: lastVal 0.2, a new average of 0.6 and weight 0.25
					// give 0.3.
					average = lastVal = Mathf.Lerp(lastVal, average, weight);
					// weight will compare absolute to absolute, output to output (therfore using 10 vs 100 vs 1000 wount work)


					var pos2 = this.transform.position;
					pos2.y = average * heightFactor;

					this.transform.position = pos2;
				}
			}
		}

		// Leftward movement continues whether or not listening is active.
		transform.Translate(Vector3.left * speed * Time.deltaTime);
	}

    void LateUpdate()
    {
		var p = this.transform.position;
		// The camera keeps a fixed height and depth and sits 92 units right of the object, so it
		// follows only horizontally.
		p.y = 45;
		p.x += 92;
		p.z = -10;
		camera.transform.position = p;
    }

    internal void StopListening()
    {
		Microphone.End(device);
		IsActive = false;
    }

    internal void StartListening()
    {
		IsActive = true;
    }
}
