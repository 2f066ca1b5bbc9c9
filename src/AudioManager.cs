/*
 * Plays looping chant clips loaded by name from Resources, cross-fading from the chant already
 * playing. While a chant runs, it also fires a random one-shot clip every few seconds. All clips
 * go through an AudioPool seeded with this object's child AudioSources. The first free source sets
 * the reference volume that every fade and mix level scales. StartChanting enables random plays
 * and starts the fade coroutine; StopChanting stops the chant and disables them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
	private AudioSource activeChanting;
	private AudioSource activeRandom;
	private AudioPool audioSourcesPool = new AudioPool();
	private float startVolume;
	public float minSecondsTillNextRandomPlay = 7f;
	public float maxSecondsTillNextRandomPlay = 30f;
	/// <summary>
	/// Only read while random playing is enabled, and ToggleRandomPlaying(true) overwrites it
	/// first.
	/// </summary>
	private float nextRandomPlayTime = 100f;
	public List<AudioClip> randomClips = new List<AudioClip>();
	private bool isRandomPlayingEnabled = false;

	// Use this for initialization
	void Start()
	{
		audioSourcesPool.AddSources( GetComponentsInChildren<AudioSource>() );
		// The volume of the first free source becomes the full level; fades step by a tenth of it.
		startVolume = audioSourcesPool.GetFreeSource().volume;
	}

	// chatn the given chant
	public void StartChanting(string clipName)
	{
		ToggleRandomPlaying(true);
		StartCoroutine(FadeOut(clipName));
	}

	// Stop the chant
	public void StopChanting()
	{
		if (activeChanting) activeChanting.Stop();
		activeChanting = null;
		ToggleRandomPlaying(false);
	}

	public void ToggleRandomPlaying( bool enable )
    {
		isRandomPlayingEnabled = enable;
		if (enable)
        {
			// Scheduling from the current time keeps a stale stored time from firing a clip at
			// once.
			SetNextRandomPlayTime();
        }
    }

	// "sings" the end sound e.g. run noise of tour de france
	public void PlayChantEnd(string clipName)
	{

		AudioClip chantClip = Resources.Load<AudioClip>("Sounds\\" + clipName);
		if (chantClip != null)
		{
			AudioSource source = audioSourcesPool.GetFreeSource();
			source.clip = chantClip;
			source.volume = startVolume;
			source.loop = false;
			source.Play();
			if (activeChanting)
			{
				// Ducks the ongoing chant under the end sound, e.g. from 1.0 to about 0.83.
				activeChanting.volume = startVolume / 1.2f;
			}
		}
		else
		{
			Debug.Log(clipName + " missing!");
		}
	}

	IEnumerator FadeOut(string clipName)
	{
		float stepVolume = startVolume / 10;
		ResourceRequest chantReq = Resources.LoadAsync<AudioClip>("Sounds\\" + clipName);

		// active Chanting to follow
		int steps = 0;
		if (activeChanting) // otherwise no chanting is still active, start instantly
		{
			// Post-increment leaves steps at 6 here. With startVolume 1 and stepVolume 0.1, the
			// old chant loses 0.5 now, and the new source then starts at 0.4 and climbs six steps
			// to 1.0.
			while (steps++ < 5)
			{
				activeChanting.volume -= stepVolume;
			}
		}
		else {
			// With no chant to replace, the new clip starts at 1 - 5 * 0.1 = 0.5 and rises to full
			// volume.
			steps = 5;
        }

		// Polls the async load at 0.2 s intervals until the clip is ready.
		while (!chantReq.isDone)
        {
			yield return new WaitForSeconds(0.2f);
        }

		if (chantReq.asset != null)
		{
			AudioSource source = audioSourcesPool.GetFreeSource();
			source.clip = (AudioClip)chantReq.asset;

			source.volume = (startVolume - (steps * stepVolume));
			source.loop = true;
			source.Play();
			while (steps > 0)
			{
				if (activeChanting)
				{
					activeChanting.volume -= stepVolume;
				}

				source.volume += stepVolume;

				steps -= 1;
			}
			// The replaced chant is stopped only after the new one plays, which frees its pooled
			// source for reuse.
			if (activeChanting) activeChanting.Stop();
			activeChanting = source;
		}
		else
		{
			Debug.Log(clipName + " missing!");
		}

		yield return 0;
	}

	private void SetNextRandomPlayTime( float waitAnother = 0 )
    {
		// Example: min 7, max 30, Random.value 0.5 and a 4 s clip give now + 7 + 4 + 11.5 = now +
		// 22.5 s.
		nextRandomPlayTime = Time.timeSinceLevelLoad + minSecondsTillNextRandomPlay + waitAnother + Random.value * (maxSecondsTillNextRandomPlay - minSecondsTillNextRandomPlay);
    }

	// play random chant
	private void RandomChant()
    {
		AudioSource source = audioSourcesPool.GetFreeSource();
		activeRandom = source;
		// Integer Random.Range excludes the upper bound, so any clip can be picked; randomClips
		// must not be empty.
		source.clip = randomClips[Random.Range(0, randomClips.Count)];
		source.volume = (startVolume / 1.5f);
		source.loop = false;
		source.Play();
	}

	private void Update()
	{
		if ( isRandomPlayingEnabled && Time.timeSinceLevelLoad > nextRandomPlayTime )
        {
			RandomChant();
			// Passing the clip length makes the gap count from the end of the clip just started.
			SetNextRandomPlayTime(activeRandom.clip.length);
        }
	}
}
