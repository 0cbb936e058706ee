using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Threading;
using FenbeTia;
using GameServer;
using Newtonsoft.Json.Linq;
using ObvaTro;
using Syleto.Obnenor;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>J20-J22 and the wave upload of J2: the game's NetworkManager against the game server stand-in.
	/// Each test starts the game's network side as the app start does, against a new server on a free loopback port.</summary>
	public class NetworkTests : IDisposable
	{
		readonly GameServerStandIn m_server = new GameServerStandIn(0);
		readonly List<string> m_log = new List<string>();

		public NetworkTests()
		{
			TestGame.Fresh();
			m_server.Log = line => { lock (m_log) m_log.Add(line); };
			m_server.Start();
			Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", m_server.Url);
			// the connection and log-in are statics: begin as a new app does (no socket, no cloud id yet)
			SetStatic("s_ws", null);
			SetStatic("s_cloudID", string.Empty);
			SetStatic("s_iGuildID", 0);
			typeof(NetworkManager).GetField("s_eLoginState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			ObnenorSDKManager.LogIn();
			new GameObject("NetworkManager").AddComponent<NetworkManager>();
			RunUntil(() => NetworkManager.isLogin, "log-in");
		}

		public void Dispose()
		{
			var ws = (WebSocketSharp.WebSocket)typeof(NetworkManager).GetField("s_ws", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			m_server.Stop();
			SpinWait.SpinUntil(() => ws == null || ws.ReadyState == WebSocketSharp.WebSocketState.Closed, 2000);
			Thread.Sleep(50);	// its OnClose runs right after
		}

		static void SetStatic(string name, object value)
		{
			typeof(NetworkManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		static void RunUntil(Func<bool> done, string what)
		{
			var clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.ElapsedMilliseconds < 10000, "no reply: " + what);
				StandIn.RunFrame();
				Thread.Sleep(2);
			}
		}

		int Sent(string action)
		{
			lock (m_log) return m_log.Count(l => l.StartsWith("{\"action\":\"" + action + "\""));
		}

		/// <summary>Another player: one message on its own connection, as the game sends it.</summary>
		JObject Other(string action, string id, object fields = null)
		{
			JObject msg = fields == null ? new JObject() : JObject.FromObject(fields);
			msg["action"] = action;
			msg["id"] = id;
			using (var ws = new ClientWebSocket())
			{
				ws.ConnectAsync(new Uri(m_server.Url), CancellationToken.None).Wait();
				ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(msg.ToString())), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				var buffer = new byte[65536];
				WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
				ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();
				return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count));
			}
		}

		void OtherPlayer(string id, int wave)
		{
			Assert.Equal("true", (string)Other("regist", id, new { password = id, nickname = id, picture = 101002 })["result"]);
			Other("wave", id, new { wave });
		}

		[Fact]
		public void LogIn_FirstLogInRegistersThenLogsIn()
		{
			lock (m_log) Console.WriteLine(string.Join("\n", m_log));
			Assert.Equal(1, Sent("regist"));
			Assert.Equal(2, Sent("auth"));	// "user not found", then after the regist
			Assert.Equal(ObnenorSDKManager.PlayerID, NetworkManager.userNickname);
			Assert.Equal(101001, (int)NetworkManager.userImage);
		}

		[Fact]
		public void StageClear_UploadsWaveAndGetsRank()
		{
			OtherPlayer("rival", 1000);
			RecvWave got = null;
			EventEx.On<RecvWave> onWave = m => got = m;
			NetworkManager.onWave.Add(onWave);
			NUserManager.ClearStage();
			int stage = NUserManager.currentStage;
			RunUntil(() => got != null && got.userWave == stage, "wave");
			NetworkManager.onWave.Delete(onWave);
			Assert.Equal(2, got.userRank);
			Assert.Equal(2, (int)NetworkManager.userRank);
		}

		[Fact]
		public void RankLists_PlayerAndSeason()
		{
			OtherPlayer("top", 500);
			OtherPlayer("second", 300);
			RecvRank rank = null;
			RecvSeasonRank season = null;
			EventEx.On<RecvRank> onRank = m => rank = m;
			EventEx.On<RecvSeasonRank> onSeason = m => season = m;
			NetworkManager.onRank.Add(onRank);
			NetworkManager.onSeasonRank.Add(onSeason);

			NetworkManager.ReqRank();
			RunUntil(() => rank != null, "rank");
			Assert.Equal(new[] { "top", "second", ObnenorSDKManager.PlayerID }, rank.rankingList.Select(r => r.userID));
			Assert.Equal(3, rank.userRank);
			Assert.False(rank.isTopRanking);

			rank = null;
			NetworkManager.ReqRank(1, 2);
			RunUntil(() => rank != null, "rank 1-2");
			Assert.Equal(new[] { 500, 300 }, rank.rankingList.Select(r => r.userWave));
			Assert.True(rank.isTopRanking);

			NetworkManager.ReqSeasonRank(1, 100);
			RunUntil(() => season != null, "season rank");
			Assert.Equal(new[] { 1, 2, 3 }, season.rankingList.Select(r => r.userRanking));
			Assert.Equal("top", season.rankingList[0].userID);
			NetworkManager.onRank.Delete(onRank);
			NetworkManager.onSeasonRank.Delete(onSeason);
		}
	}
}
