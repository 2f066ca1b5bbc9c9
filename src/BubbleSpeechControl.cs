/*
 * Shows a text bubble above a crowd character, at the character's local position plus a head
 * offset cached on its model.
 */
using UnityEngine;

public class BubbleSpeechControl : MonoBehaviour
{
	public bool isThinkBubble = false;
	public string text = string.Empty;
	public int charID = -1;
	private TextMesh mesh;

	void Start()
	{
	}

	public void Activate(CharacterModel charM, Transform body)
	{
		if (!mesh)
		{
			mesh = GetComponentInChildren<TextMesh>();
		}
		this.charID = charM.charID;
		// A zero y marks an uncomputed offset, derived once from sprite height: 150 px at 100 px
		// per unit and y-scale 1.1 give 1.5 * 1.1 / 1.5 = 1.1.
		if ( charM.headOffset.y == 0f )
		{
			var charRenderer = body.GetComponentInChildren<SpriteRenderer>();
			float size = 0.22f;
			charM.headOffset = new Vector3(-size, charRenderer.sprite.rect.height / charRenderer.sprite.pixelsPerUnit * body.transform.localScale.y / 1.5f, -0.01f);
		}
		mesh.text = text;
		transform.localPosition = body.transform.localPosition + charM.headOffset;
	}
}
