// The start program: does Unity's part and no more. Starts the game server stand-in on loopback and points the game
// at it, loads the title scene, runs the frame loop, taps start once it shows, and prints the log and a summary.
// Usage: dotnet run --project host [frames]   (default 900 frames = 30 s of game time; the save: env FENBETIA_DATA or <bin>/save)
using System;
using System.Collections.Generic;
using FenbeTia;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 900;
			using (var server = new GameServer.GameServerStandIn(0))
			{
				server.Start();
				Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", server.Url);
				Debug.Log("Host: game server stand-in on " + server.Url + "; save folder " + Application.persistentDataPath);

				int frames = Scenes.Run(maxFrames);

				Console.WriteLine();
				Console.WriteLine("==== summary after " + frames + " frames" + (frames < maxFrames ? " (Application.Quit)" : ""));
				Console.WriteLine("account: gold " + NUserManager.userGold.Value + ", castle level " + NUserManager.castleLevel.Value
					+ ", archer level " + NUserManager.archerLevel.Value + ", stage " + NUserManager.currentStage.Value
					+ ", heroes [" + string.Join(", ", new List<int>(NHeroManager.userUnits.Keys)) + "]");
				Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + ", play scene state " + PlayScene.sceneState
					+ ", game state " + NGameController.GameState);
			}
			return 0;
		}
	}
}
