using System.Collections.Generic;
using UI.Screens;
using UnityEngine;

namespace UI
{
	public class UIManager : MonoBehaviour
	{
		private static UIManager _manager;
		private Dictionary<string, BaseScreen> screens = new Dictionary<string, BaseScreen> ();
		private BaseScreen currentScreen;

		public static UIManager Instance
		{
			get
			{
				// If _manager hasn't been set yet, assign it.
				if (_manager == null)
				{
					_manager = FindObjectOfType<UIManager>();
				}

				// If it is still null, that means there is no object in the scene.
				if (_manager == null)
				{
					throw new MissingReferenceException("Cannot find UI Manager Object, UI Manager script must be assigned to a game object in the scene.");
				}

				//return the instance of UI Manager
				return _manager;
			}
		}

        public BaseScreen CurrentScreen
        {
            get
            {
                return currentScreen;
                }
        }

		void Awake()
		{
			// true includes inactive screens, so screens disabled in the scene are still
			// registered.
			BaseScreen[] childScreens = GetComponentsInChildren<BaseScreen>(true);

			//Setup each screen with the manager
			foreach(BaseScreen screen in childScreens)
			{
				// Links each screen to its parent before anything can call Show.
				screen.checkParent();

				//Setup each screen in dictionary with thiers names
				screens.Add(screen.ScreenName, screen);
			}

			//switch (off) all screens
            foreach (BaseScreen screen in screens.Values)
			{
				// Every screen starts inactive. Nothing shows until ShowScreen is called.
				screen.gameObject.SetActive(false);
			}
		}

		// Use this for initialization
		void Start()
		{
		}

		public T GetCurrentScreen<T> () where T : BaseScreen {
			// Throws InvalidCastException if the current screen is not a T. Returns null before
			// any screen is shown.
			return (T)currentScreen;
		}

		public T GetScreen<T>(string screenName) where T : BaseScreen
		{

			if (screens.ContainsKey(screenName))
			{
				// The cast throws if the named screen is not a T. Unknown names give null.
				return (T)screens[screenName];
			}

			return null;
		}

		//Show the screen with specified names
		public void ShowScreen(string screenName)
		{
			//if screen existts in dictionary
			if (screens.ContainsKey(screenName))
			{
				BaseScreen screen = screens[screenName];

				if (currentScreen != null)
				{
					//if ony shwing indiv page, hide current
					if (currentScreen != screen.parentScreen)
					{
						currentScreen.Hide();
					}

					// When moving outside the current screen's parent group, its parent is hidden
					// too once its hide finishes.
					if (currentScreen.parentScreen != null && currentScreen.parentScreen != screen.parentScreen && currentScreen.parentScreen != screen)
					{
						currentScreen.HideParent = true;
					}
				}

				currentScreen = screen;
                currentScreen.Show();
			}
		}
	}
}
