/*
 * Hands out AudioSources for reuse; a source is free when not playing, and when none is free a new
 * one is created and kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioPool
{
	private List<AudioSource> sources = new List<AudioSource>();

	public AudioPool() { }

	public void AddSources( AudioSource[] asources ) 
	{
		sources.AddRange(asources);
	}

	public AudioSource GetFreeSource()
	{
		foreach (var source in sources) {
			if (!source.isPlaying) {
				return source;
			}
		}

		// allocate new one if none free
		AudioSource newSource = sources[0].gameObject.AddComponent<AudioSource>();
		sources.Add(newSource);
		return newSource;
	}
}
