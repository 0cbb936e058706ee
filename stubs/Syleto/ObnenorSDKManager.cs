// Stand-in for the publisher SDK's ObnenorSDKManager (Syleto.Obnenor; the publisher's SDK is not available here).
// Sign-in is local: the player id comes from the environment variable FENBETIA_PLAYER_ID, else "local-player".
// The first sign-in loads the saved game from the local prefs (ObvaTro.CloudOnce.CloudValue) and raises onLoadComplete
// (the game's values save themselves as they change). Rewarded videos are a plain ad stand-in like ObvaTro/ADX/AdManager.cs: always loaded,
// and a show rewards and closes at once. Exit is the SDK's exit: confirmed at once, it quits the application and
// answers true (the exit is taken over); the cutout is the whole screen.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using ObvaTro;
using ObvaTro.CloudOnce;
using UnityEngine;

namespace Syleto.Obnenor
{
	public static class ObnenorSDKManager
	{
		public const string PLAYER_ID_SETTING = "FENBETIA_PLAYER_ID";
		public const string DEFAULT_PLAYER_ID = "local-player";

		//============================================
		// Sign-in
		//============================================
		public static event Action<bool> OnSignedInChanged;

		public static bool IsSignedIn { get; private set; }

		/// <summary>
		/// Empty until signed in.
		/// </summary>
		public static string PlayerID { get; private set; } = string.Empty;

		public static string ServiceName
		{
			get { return "Local"; }
		}

		public static void LogIn()
		{
			if (IsSignedIn == false)
			{
				string id = Environment.GetEnvironmentVariable(PLAYER_ID_SETTING);
				PlayerID = string.IsNullOrEmpty(id) ? DEFAULT_PLAYER_ID : id;
				IsSignedIn = true;
				Debug.LogFormat("ObnenorSDKManager.LogIn() signed in as '{0}'", PlayerID);

				if (OnSignedInChanged != null)
					OnSignedInChanged(true);
			}

			if (isDataLoaded == false)
				LoadData();
		}

		/// <summary>
		/// With argShowPopup, a signed-out state opens a yes/no popup whose yes signs in.
		/// </summary>
		public static bool CheckSignedIn(bool argShowPopup = false)
		{
			if (IsSignedIn)
				return true;

			if (argShowPopup)
				UIPopupYesNo.RequestOpen("Sign in", string.Format("Would you like to sign in to {0}?", ServiceName), LogIn, null);
			return false;
		}

		//============================================
		// Saved game
		//============================================
		public static bool isDataLoaded { get; private set; }
		public static EventEx.Type onLoadComplete = new EventEx.Type();

		/// <summary>
		/// A CloudValue joins the load in its constructor, and the game's values are static fields,
		/// made when their class is first used. The classes holding them are set up first, so none
		/// is made after the pull and left unloaded (SaveLocal refuses a value never loaded).
		/// </summary>
		static void LoadData()
		{
			foreach (Type type in typeof(ObnenorSDKManager).Assembly.GetTypes())
			{
				if (type.ContainsGenericParameters || HoldsCloudValue(type) == false)
					continue;
				try
				{
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				}
				catch (TypeInitializationException e)
				{
					Debug.LogErrorFormat("ObnenorSDKManager.LoadData() {0} failed to set up: {1}", type.Name, e.InnerException);
				}
			}

			CloudValue.ReqInitialize();
			CloudValue.ReqPullLocal();

			isDataLoaded = true;
			onLoadComplete.Call();
		}

		static bool HoldsCloudValue(Type type)
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (field.FieldType.IsClass && field.FieldType.Namespace == typeof(CloudValue).Namespace)
					return true;
			}
			return false;
		}

		//============================================
		// Rewarded video
		//============================================
		public static EventEx.Type onInitialized = new EventEx.Type();
		public static EventEx.Type onLoadedRewardVideo = new EventEx.Type();
		public static EventEx.Type onUnavailableRewardVideo = new EventEx.Type();
		public static EventEx.Type onRewardedVideo = new EventEx.Type();
		public static EventEx.Type onClosedVideo = new EventEx.Type();
		public static EventEx.Type onAdsRequest = new EventEx.Type();
		public static event Action<string> onAdsOpened;

		public static bool isInitialized
		{
			get { return true; }
		}

		/// <summary>
		/// A video is always ready, so only loaded is called.
		/// </summary>
		public static void CallbackLoadedRV(EventEx.On loaded, EventEx.On notLoaded)
		{
			if (loaded != null)
				loaded();
		}

		public static void LoadRewardVideo()
		{
			onLoadedRewardVideo.Call();
		}

		/// <summary>
		/// The video is watched at once: the reward comes before the close, then the next video is
		/// ready.
		/// </summary>
		public static void ShowRewardVideo()
		{
			onRewardedVideo.Call();
			onClosedVideo.Call();
			onLoadedRewardVideo.Call();
		}

		//============================================
		// Misc
		//============================================
		/// <summary>
		/// The SDK's exit, confirmed at once: the application quits, and true tells the game that the SDK took the
		/// exit over.
		/// </summary>
		public static bool Exit()
		{
			Application.Quit();
			return true;
		}

		/// <summary>
		/// Safe area in pixels: no cutouts, the whole screen.
		/// </summary>
		public static Rect GetCutout(bool argPortrait, bool argLandscape)
		{
			return new Rect(0f, 0f, Screen.width, Screen.height);
		}
	}
}
