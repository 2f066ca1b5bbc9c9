/*
 * On its first Update, starts one fixed chant through the AudioManager and sets its text, only
 * once.
 */
using UnityEngine;

public class TestControl : MonoBehaviour {
	public AudioManager manager;
	private bool started;

	private void Start() {
		if (!manager) manager = GetComponent<AudioManager>();
	}

	private void Update() {
		if (started) return;
		started = true;
		manager.StartChanting("freethenipple");
		Strings.activeChant = Strings.chantTexts["freethenipple"];
	}
}
