/*
 * Builds screens into a tree: checkParent links each screen to its nearest ancestor screen and
 * records it as that screen's child. Show brings up every ancestor first, then plays "screen in".
 * Hide only plays "screen out"; onHide does the real hiding and, when HideParent is set, hides the
 * parent too.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Screens
{
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(CanvasGroup))]
    public class BaseScreen : MonoBehaviour
	{
		Animator anim;
		public string ScreenName = string.Empty;
		public BaseScreen parentScreen;
		public List<BaseScreen> childScreens = new List<BaseScreen>();
		public bool HideParent;

        /// <summary>
        /// Must run before Show, Hide or PlayAnimation, since it sets the animator; the search
        /// starts at the transform's parent so a screen never finds itself, and calling it twice
        /// adds the screen to its parent's list twice.
        /// </summary>
        public void checkParent()
		{            
            anim = GetComponent<Animator>();

            parentScreen = transform.parent.GetComponentInParent<BaseScreen>();

			if (parentScreen != null) {
				parentScreen.childScreens.Add(this);
			}
		}

		public void PlayAnimation(string name, bool OnParent = false) {
			if (OnParent) {
				parentScreen.PlayAnimation (name, false);
			} else {
				// Plays on animator layer 1 from the start of the clip.
				anim.Play (name, 1, 0);
			}
		}

		public virtual void Show()
		{
			//show the parent
			if (parentScreen != null)
			{
				parentScreen.Show();
			}
			//enable the gameobject
			gameObject.SetActive(true);
			//play the animation that brings the screen in
			anim.Play("screen in");
		}

		public virtual void onShowing()
		{
		}

        public virtual void onShow()
        {
        }

		public virtual void Hide()
		{
			anim.Play("screen out");
		}


        public virtual void onHiding()
        {
        }

		public virtual void onHide()
		{
			//make sure it is invisible and not clickable
			GetComponent<CanvasGroup>().alpha = 0;

			gameObject.SetActive(false);

			if (parentScreen != null && HideParent)
			{
				parentScreen.Hide();
				// The flag is cleared after use, so the parent is hidden only once.
				HideParent = false;
			}
		}


	}
}
