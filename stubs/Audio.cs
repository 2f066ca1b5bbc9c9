// Stand-in for the Unity engine, not the engine: audio clips read from WAV files, sources that play
// for their clip's length, and a microphone that records a tone at Engine.microphoneLevel.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float[] data;
		internal int channels = 1, frequency;

		public float length => (float)data.Length / channels / frequency;

		/// <summary>Copies the samples from offset on, wrapping round at the clip's end.</summary>
		public bool GetData(float[] buffer, int offset)
		{
			for (var i = 0; i < buffer.Length; i++) buffer[i] = data[(offset + i) % data.Length];
			return true;
		}

		/// <summary>Reads a 16-bit PCM WAV file.</summary>
		internal static AudioClip FromWav(string name, byte[] wav)
		{
			var clip = new AudioClip { name = name };
			for (var at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
			{
				var chunk = Encoding.ASCII.GetString(wav, at, 4);
				if (chunk == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(wav, at + 10);
					clip.frequency = BitConverter.ToInt32(wav, at + 12);
				}
				else if (chunk == "data")
				{
					clip.data = new float[BitConverter.ToInt32(wav, at + 4) / 2];
					for (var i = 0; i < clip.data.Length; i++) clip.data[i] = BitConverter.ToInt16(wav, at + 8 + 2 * i) / 32768f;
					return clip;
				}
			}
			return null;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[SerializeField] float sourceVolume = 1;
		bool playing;
		float playStart, oneShotEnd = -1;

		/// <summary>Kept in 0..1.</summary>
		public float volume { get => sourceVolume; set => sourceVolume = Math.Clamp(value, 0f, 1f); }

		public bool isPlaying => playing && clip != null && (loop || Time.time - playStart < clip.length) || Time.time < oneShotEnd;

		public void Play()
		{
			playing = true;
			playStart = Time.time;
		}

		public void Stop() => playing = false;
		public void PlayOneShot(AudioClip shot) => oneShotEnd = Time.time + shot.length;
	}

	public class ResourceRequest
	{
		public bool isDone { get; internal set; }
		public Object asset { get; internal set; }
	}

	/// <summary>Reads Resources/PATH.wav from the program's folder.</summary>
	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			var file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/') + ".wav");
			return File.Exists(file) ? AudioClip.FromWav(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)) as T : null;
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path), isDone = true };
	}

	/// <summary>One device; samples fill as time passes.</summary>
	public static class Microphone
	{
		static AudioClip recording;
		static bool looping;
		static float started;
		static int filled;

		public static string[] devices => new[] { "Microphone" };

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			recording = new AudioClip { name = deviceName, data = new float[lengthSec * frequency], frequency = frequency };
			looping = loop;
			started = Time.time;
			filled = 0;
			return recording;
		}

		static int recorded => recording == null ? 0
			: looping ? (int)((Time.time - started) * recording.frequency)
			: Math.Min((int)((Time.time - started) * recording.frequency), recording.data.Length);

		/// <summary>Fills the samples recorded so far with a square tone at the input level.</summary>
		public static int GetPosition(string deviceName)
		{
			if (recording == null) return 0;
			for (; filled < recorded; filled++)
				recording.data[filled % recording.data.Length] = filled / 100 % 2 == 0 ? Engine.microphoneLevel : -Engine.microphoneLevel;
			return recorded % recording.data.Length;
		}

		public static bool IsRecording(string deviceName) => recording != null && (looping || recorded < recording.data.Length);
		public static void End(string deviceName) => recording = null;
	}
}
