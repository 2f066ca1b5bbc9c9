/*
 * Shows one shared modal dialog with up to three buttons, each bound to a callback. The two
 * overloads that take button texts save the current labels and write the new ones. Both then hand
 * off to the core overload, which wires the listeners and shows only the buttons that have a
 * callback. Every button click, and Escape in Update, ends in ClosePanel, which hides the panel
 * and puts the saved labels back.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UI
{
	public class ModalPanel : MonoBehaviour
	{
		[SerializeField] Text title;
		[SerializeField] Text message;
		[SerializeField] Button yesButton;
		[SerializeField] Button noButton;
		[SerializeField] Button cancelButton;
		[SerializeField] GameObject modalPanelObject;

		UnityAction backEvent;
		private static ModalPanel _modalPanel;
		public static ModalPanel Instance
		{
			get
			{
				// If _modalPanel hasn't been set yet, assign it.
				if (_modalPanel == null)
				{
					_modalPanel = FindObjectOfType<ModalPanel>();
				}

				// If it is still null, that means there is no object in the scene.
				if (_modalPanel == null)
				{
					throw new MissingReferenceException("Cannot find Modal Panel Object, Modal Panel script must be assigned to a game object in the scene.");
				}

				//return the instance of Modal Panel
				return _modalPanel;
			}
		}

		/// <summary>
		/// Labels saved by the text-taking Show overloads so ClosePanel can restore them; they stay
		/// null until one of those overloads has run.
		/// </summary>
		string preYesLabel, preNoLabel, preCancelLabel;
		bool isShowing;
		public bool IsShowing
		{
			get { return isShowing; }
		}

		/// <summary>
		/// Moving to the last sibling draws the panel above the other UI under the same parent.
		/// </summary>
		void OnEnable()
		{
			transform.SetAsLastSibling();
		}

		/// <summary>
		/// Yes-only dialog: the no and cancel labels are blanked and their null callbacks hide
		/// those buttons.
		/// </summary>
		public void Show(string title, string message, string yesText, UnityAction yesEvent)
		{
			preYesLabel = yesButton.GetComponentInChildren<Text>().text;
			preNoLabel = noButton.GetComponentInChildren<Text>().text;
			preCancelLabel = cancelButton.GetComponentInChildren<Text>().text;
			//replace the existing button texts
			yesButton.GetComponentInChildren<Text>().text = yesText;
			noButton.GetComponentInChildren<Text>().text = string.Empty;
			cancelButton.GetComponentInChildren<Text>().text = string.Empty;

			Show(title, message,
				yesEvent,
				null,
				null);

		}
		public void Show(string title, string message,
			string yesText, UnityAction yesEvent,
			string noText, UnityAction noEvent,
			string cancelText, UnityAction cancelEvent)
		{
			preYesLabel = yesButton.GetComponentInChildren<Text>().text;
			preNoLabel = noButton.GetComponentInChildren<Text>().text;
			preCancelLabel = cancelButton.GetComponentInChildren<Text>().text;
			//replace the existing button texts
			yesButton.GetComponentInChildren<Text>().text = yesText;
			noButton.GetComponentInChildren<Text>().text = noText;
			cancelButton.GetComponentInChildren<Text>().text = cancelText;

			Show(title, message,
				yesEvent,
				noEvent,
				cancelEvent);
		}

		/// <summary>
		/// Labels are left as they are here, so calling this overload directly makes ClosePanel
		/// restore whatever the last text overload saved.
		/// </summary>
		public void Show(string title, string message,
			UnityAction yesEvent, UnityAction noEvent, UnityAction cancelEvent)
		{
			modalPanelObject.SetActive(true);

			// Update skips the frame the panel opened in, so an Escape press in that frame does
			// not close it at once.
			ShownThisFrame = true;

			//if has cancel event, use that or use not event
			if (cancelEvent != null) backEvent = cancelEvent;
			else backEvent = noEvent;

			// Clearing first keeps callbacks from earlier dialogs from piling up; ClosePanel is
			// added after the callback, so the callback runs before the labels are restored.
			yesButton.onClick.RemoveAllListeners();
			yesButton.onClick.AddListener(yesEvent);
			yesButton.onClick.AddListener(ClosePanel);

			noButton.onClick.RemoveAllListeners();
			noButton.onClick.AddListener(noEvent);
			noButton.onClick.AddListener(ClosePanel);

			cancelButton.onClick.RemoveAllListeners();
			cancelButton.onClick.AddListener(cancelEvent);
			cancelButton.onClick.AddListener(ClosePanel);

			this.message.text = message;
			this.title.text = title;

			// A button shows only when it has a callback, e.g. Show(t, m, yes, null, null) leaves
			// just the yes button.
			yesButton.gameObject.SetActive (yesEvent != null);
			noButton.gameObject.SetActive (noEvent != null);
			cancelButton.gameObject.SetActive (cancelEvent != null);
		}

		void ClosePanel()
		{
			modalPanelObject.SetActive(false);
			//reset the button texts
			yesButton.GetComponentInChildren<Text>().text = preYesLabel == null ? yesButton.GetComponentInChildren<Text>().text : preYesLabel;
			noButton.GetComponentInChildren<Text>().text = preNoLabel == null ? noButton.GetComponentInChildren<Text>().text : preNoLabel;
			cancelButton.GetComponentInChildren<Text>().text = preCancelLabel == null ? cancelButton.GetComponentInChildren<Text>().text : preCancelLabel;
		}
		#region PC Key Inputs
		bool ShownThisFrame = false;
		// Update is called once per frame
		void Update()
		{
			if (ShownThisFrame)
			{
				ShownThisFrame = false;
				return;
			}
			// IsShowing is refreshed only here, so it can lag the panel's real state by a frame.
			isShowing = modalPanelObject.activeSelf;
			if ( isShowing && Input.GetKeyDown(KeyCode.Escape) ) {
				// The panel is closed before the back callback runs, so that callback can open a
				// new dialog without it being hidden straight away.
				ClosePanel();
				if (backEvent != null) backEvent.Invoke ();
			}
		}
		#endregion
	}
}
