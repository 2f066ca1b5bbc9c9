/*
 * Moves a key bubble right by one unit every frame. It reports while its key is held, playing its
 * sound through the first AudioSource found. Once it has been seen and then leaves view, it
 * removes itself from the GameManager and is destroyed.
 */
using Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Objects {
	public class Bubble : MonoBehaviour {
		public BubbleOwner owner;
		public KeyCode keyCode;
		public int scoreIncrease;

		public AudioClip sound;

		private AudioSource source;
		private bool wasSeen;

		public bool BubbleCheck() {
			if (!Input.GetKey(keyCode)) return false;
			if (sound != null) {
				source.PlayOneShot(sound);
			}
			return true;
		}

		public void Start() {
			source = FindObjectOfType<AudioSource>();
		}

		public void Update() {
			if (wasSeen && !GetComponent<Renderer>().isVisible) {
				GameManager.Instance.ClearBubbles(this);
				Destroy(gameObject);
				return;
			}
			transform.Translate(Vector3.right * 1);
		}

		public void OnBecameVisible() {
			wasSeen = true;
		}
	}
}
