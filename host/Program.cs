// The start program: does Unity's part and no more. Starts the game server stand-in on loopback (also the time server)
// and points the game at it, loads the title scene, runs the frame loop, taps start once it shows, and prints the log and a summary.
// The frames run at the frame's length in real time, as in the engine.
// Usage: dotnet run --project host [frames] [--music]   (default 900 frames = 30 s; the save: env FENBETIA_DATA or <bin>/save)
using System;
using System.Collections.Generic;
using FenbeTia;
using Syleto.Obnenor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int maxFrames = 900;
			bool music = false;
			foreach (string arg in args)
				if (arg == "--music") music = true;
				else maxFrames = int.Parse(arg);
			// With FENBETIA_SERVER_URL set (a stand-in started alone), the game goes there; else the host starts one.
			string url = Environment.GetEnvironmentVariable("FENBETIA_SERVER_URL");
			using (var server = string.IsNullOrEmpty(url) ? new GameServer.GameServerStandIn(0) : null)
			{
				if (server != null)
				{
					server.Start();
					url = server.Url;
					Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", url);
				}
				if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FENBETIA_TIME_URL")))
					Environment.SetEnvironmentVariable("FENBETIA_TIME_URL", url.Replace("ws://", "http://").TrimEnd('/') + "/getTime");
				Debug.Log("Host: game server stand-in on " + url + "; save folder " + Application.persistentDataPath);

				NUserManager.onFirstPlay.Add(OnFirstPlay);
				int frames = Scenes.Run(maxFrames, music, true);

				Console.WriteLine();
				Console.WriteLine("==== summary after " + frames + " frames" + (frames < maxFrames ? " (Application.Quit)" : ""));
				Console.WriteLine("account: gold " + NUserManager.userGold.Value + ", castle level " + NUserManager.castleLevel.Value
					+ ", archer level " + NUserManager.archerLevel.Value + ", stage " + NUserManager.currentStage.Value
					+ ", heroes [" + string.Join(", ", new List<int>(NHeroManager.userUnits.Keys)) + "]");
				Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + ", play scene state " + PlayScene.sceneState
					+ ", game state " + NGameController.GameState);
				string noCategories = NResourceCategory.Table.Count == 0 ? ": NResourceCategory has no rows (tables/ResourceCategoryTable.json is encrypted and not shipped)" : "";
				if (!NUserManager.isInitialized.value)
					Console.WriteLine("stopped in the title: the account was not loaded" + (ObnenorSDKManager.IsSignedIn ? "" : " (NTitleScene.Start did not reach ObnenorSDKManager.LogIn"
						+ (noCategories.Length > 0 ? "; with music on, its title music load throws KeyNotFoundException" + noCategories : "") + ")"));
				else if (SceneManager.GetActiveScene().name == "play" && PlayScene.sceneState != SceneState.SceneReady)
					Console.WriteLine("stopped in the play scene: PlayScene.CoReadyScene waits for the map, archer and hero loads"
						+ (noCategories.Length > 0 ? noCategories + ", so NPreLoader.LoadAsync throws KeyNotFoundException for the Map and Character categories and those loads never complete" : ""));
			}
			return 0;
		}

		static void OnFirstPlay()
		{
			Debug.Log("Host: no saved account, NUserManager makes a new one (onFirstPlay)");
		}
	}
}
