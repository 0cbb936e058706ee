using System;
using System.Collections.Generic;
using System.Diagnostics;
using FenbeTia;
using GameServer;
using ObvaTro;
using ObvaTro.CloudOnce;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class StartTests
	{
		/// <summary>
		/// The start as the host runs it (its scene builders, the frame loop, the tap on start): the title makes the new
		/// account and saves it, the tap loads the play scene, which stops at the art loads (the encrypted
		/// ResourceCategoryTable is not shipped). A second start, a new process of the host on the same save folder,
		/// loads the saved account instead of making a new one.
		/// </summary>
		[Fact]
		public void FirstStartMakesTheAccountAndPlays_SecondStartLoadsIt()
		{
			Start(120);

			Assert.Equal(1000.0, NUserManager.userGold.Value);
			Assert.Equal(1, NUserManager.castleLevel.Value);
			Assert.Equal(6, NUserManager.archerLevel.Value);
			Assert.Equal(1, NUserManager.currentStage.Value);
			string heroes = string.Join(", ", Host.Scenes.DefaultHeroes);
			Assert.Equal(heroes, string.Join(", ", new List<int>(NHeroManager.userUnits.Keys)));
			Assert.Equal("play", SceneManager.GetActiveScene().name);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<PlayScene>());
			Assert.NotEqual(SceneState.SceneReady, PlayScene.sceneState);

			NUserManager.AddMoney(CURRENCY.GOLD, 234, "test");
			PlayerPrefs.Save();
			string output = RunHost(Application.persistentDataPath);
			Assert.DoesNotContain("onFirstPlay", output);
			Assert.Contains("account: gold 1234, castle level 1, archer level 6, stage 1, heroes [" + heroes + "]", output);
			Assert.Contains("scene: play,", output);
		}

		/// <summary>
		/// The Back key, released in the title and in the play scene, goes through UIEventManager: an open popup takes
		/// it first and closes (the title's data warning, the play scene's title popup); then the yes/no dialog hands the
		/// exit to the SDK, which quits.
		/// </summary>
		[Fact]
		public void BackKey_InTheTitleAndInThePlayScene_QuitsTheGame()
		{
			foreach (int frames in new[] { 0, 120 })     // the title (before the host taps start); the play scene
				Start(frames, () =>
				{
					StandIn.RunFrames(1);
					Assert.Equal(frames == 0 ? "title" : "play", SceneManager.GetActiveScene().name);
					UIPopupBase open = Array.Find(UnityEngine.Object.FindObjectsOfType<UIPopupBase>(), p => p.isOpend);
					Input.ReleaseKey(KeyCode.Escape);
					Assert.Equal(10, StandIn.RunFrames(10));
					Assert.False(open.isOpend);
					Input.ReleaseKey(KeyCode.Escape);
					Assert.Equal(1, StandIn.RunFrames(10));      // Application.Quit in the frame of the release, no frame after it
				});
		}

		/// <summary>A new install started by the host's scenes for the given frames, then the rest of the test, against a game server stand-in.</summary>
		static void Start(int frames, Action then = null)
		{
			TestGame.Fresh();
			NTitleScene.isLoadingPlayScene.value = false;
			string url = Environment.GetEnvironmentVariable("FENBETIA_SERVER_URL");
			using (var server = new GameServerStandIn(0))
			{
				server.Start();
				Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", server.Url);
				try { Host.Scenes.Run(frames); then?.Invoke(); }
				finally { Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", url); }
			}
		}

		static string RunHost(string saveFolder)
		{
			var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardOutput = true,
				UseShellExecute = false,
			};
			start.ArgumentList.Add(typeof(Host.Program).Assembly.Location);
			start.ArgumentList.Add("120");
			start.Environment["FENBETIA_DATA"] = saveFolder;
			using (Process host = Process.Start(start))
			{
				string output = host.StandardOutput.ReadToEnd();
				host.WaitForExit();
				return output;
			}
		}
	}
}
