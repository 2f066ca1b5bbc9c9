/*
 * Holds per-character crowd state: animation state, when it next changes, and the cached bubble
 * offset.
 */
using UnityEngine;

public class CharacterModel
{
	/// <summary>
	/// Repetition weights the random pick: of 14 entries, 4 idle, 5 fidgeting, 4 active and 1 voice
	/// bubble.
	/// </summary>
	public static CHARACTER_STATE[] RANDOM_STATES = {
		CHARACTER_STATE.IDLE, CHARACTER_STATE.IDLE, CHARACTER_STATE.IDLE, CHARACTER_STATE.IDLE,
		CHARACTER_STATE.FIDGETING, CHARACTER_STATE.FIDGETING, CHARACTER_STATE.FIDGETING, CHARACTER_STATE.FIDGETING, CHARACTER_STATE.FIDGETING,
		CHARACTER_STATE.ACTIVE, CHARACTER_STATE.ACTIVE, CHARACTER_STATE.ACTIVE, CHARACTER_STATE.ACTIVE,
		CHARACTER_STATE.VOICE_BUBBLE
	};

	public int templateID;
	/// <summary>
	/// Index of this character in the crowd's view and model lists.
	/// </summary>
	public int charID;
	public Vector3 firstPos = Vector3.zero;
	public Vector3 headOffset = Vector3.zero;
	public CHARACTER_STATE state;
	public float lastChangeTime = 0f;
	public float nextStateChangeTime = 1f;
}
