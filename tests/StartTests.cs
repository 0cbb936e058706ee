using System;
using System.Collections.Generic;
using System.Diagnostics;
using FenbeTia;
using GameServer;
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
			TestGame.Fresh();
			NTitleScene.isLoadingPlayScene.value = false;
			string url = Environment.GetEnvironmentVariable("FENBETIA_SERVER_URL");
			using (var server = new GameServerStandIn(0))
			{
				server.Start();
				Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", server.Url);
				try { Host.Scenes.Run(120); }
				finally { Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", url); }
			}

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
