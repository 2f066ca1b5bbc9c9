/*
 * Stands in for the hidden system cursor: Start hides the hardware cursor and Update moves this
 * element to the mouse position every frame.
 */
using UnityEngine;

public class MouseCursor : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Cursor.visible = false;
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = Input.mousePosition;
	}

    /// <summary>
    /// Stretches the rect to the screen width and height that the game manager holds.
    /// </summary>
    internal void SetSize()
    {
        (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Managers.GameManager.Instance.screenWidth);
        (transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Managers.GameManager.Instance.screenHeight);
    }
}
