/*
 * Registry of screens keyed by their concrete type. It shows screens on request and tracks the
 * current and previous one for back navigation. Asking for a type that was never registered makes
 * the lookups throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace GARVINOR.Plugins.UI
{
	public class UIScreenManager : MonoBehaviour
	{
		public static UIScreenManager Instance
		{
			get;
			private set;
		}

		public UIScreen CurrentScreen
		{
			get;
			private set;
		}

		public UIScreen PreviousScreen
		{
			get;
			private set;
		}
	
		private Dictionary<Type, UIScreen> screens = new Dictionary<Type, UIScreen>();
	
		public UIScreenManager()
		{
			Instance = this;
		}
	
		public void RegisterScreen(UIScreen screen)
		{
			this.screens.Add(screen.GetType(), screen);
		}

		public void SetCurrentScreen(UIScreen screen)
		{
			// Example: showing A then B leaves previous A and current B; DisplayPreviousScreen
			// then shows A and makes B previous, so repeated back calls alternate between the two.
			// Showing the current screen again keeps the previous one.
			if (this.CurrentScreen != null && this.PreviousScreen != this.CurrentScreen && screen != this.CurrentScreen)
			{
				this.PreviousScreen = this.CurrentScreen;
			}

			this.CurrentScreen = screen;
		}
		
		public T GetScreen<T>() where T : UIScreen
		{
			return this.GetScreen(typeof(T)) as T;
		}
	
		public UIScreen GetScreen(Type screenType)
		{
			return this.screens[screenType];
		}
		
		public T DisplayScreen<T>() where T : UIScreen
		{
			return this.DisplayScreen(typeof(T)) as T;
		}
	
		public UIScreen DisplayScreen(Type screenType)
		{
			UIScreen screen = this.screens[screenType];
			screen.Show();
			
			return screen;
		}

		public void DisplayPreviousScreen()
		{
			if (this.PreviousScreen == null)
			{
				Debug.LogError("UIScreenManager.DisplayPreviousScreen: no previous screen!");
				return;
			}

			this.DisplayScreen(this.PreviousScreen.GetType());
		}
	}
}
