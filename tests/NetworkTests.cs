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
using UnityEngine.UI;
using Xunit;
using static Host.Scenes;

namespace Tests
{
	/// <summary>Log-in, ranks, profile, guilds and the stage's wave upload: the game's NetworkManager against the game server stand-in.
	/// Each test starts the game's network side as the app start does, against a new server on a free loopback port.</summary>
	public class NetworkTests : IDisposable
	{
		/// <summary>
		/// Port 0 lets the server pick a free port; its Url and Port are read after Start.
		/// </summary>
		readonly GameServerStandIn m_server = new GameServerStandIn(0);
		/// <summary>
		/// Filled by the server's Log callback; every read and write holds a lock on it.
		/// </summary>
		readonly List<string> m_log = new List<string>();
		/// <summary>
		/// Captured so Dispose can restore whatever value was set before.
		/// </summary>
		readonly string m_oldUrl = Environment.GetEnvironmentVariable("FENBETIA_SERVER_URL");

		public NetworkTests()
		{
			TestGame.Fresh();
			CloseGameSocket();	// an earlier start's socket: its OnClose must not log this test out
			m_server.Log = line => { lock (m_log) m_log.Add(line); };
			m_server.Start();
			// Set before NetworkManager is added below, so its connection targets this test's
			// server.
			Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", m_server.Url);
			// the connection, its queues and the log-in are statics: begin as a new app does (no socket, nothing
			// queued from an earlier start, no cloud id yet)
			SetStatic("s_ws", null);
			SetStatic("s_queueRecvData", new Queue<string>());
			SetStatic("s_queueMessages", new Queue<SendMessage>());
			SetStatic("s_sendedMessages", new Dictionary<string, SendMessage>());
			SetStatic("s_cloudID", string.Empty);
			SetStatic("s_iGuildID", 0);
			typeof(NetworkManager).GetField("s_eLoginState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			// The SDK player id exists before NetworkManager starts; it becomes the game's user id
			// and default nickname.
			ObnenorSDKManager.LogIn();
			new GameObject("NetworkStatus").AddComponent<NetworkStatus>();
			new GameObject("NetworkManager").AddComponent<NetworkManager>();
			// Fails after RunUntil's 10-second limit if the log-in never completes.
			RunUntil(() => NetworkManager.isLogin, "log-in");
		}

		public void Dispose()
		{
			// The server stops first, then the variable is restored and the game's socket closed.
			m_server.Stop();
			Environment.SetEnvironmentVariable("FENBETIA_SERVER_URL", m_oldUrl);
			CloseGameSocket();
		}

		static void CloseGameSocket()
		{
			var ws = (WebSocketSharp.WebSocket)typeof(NetworkManager).GetField("s_ws", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			if (ws == null) return;
			ws.Close();
			// Waits at most 2 seconds for the socket to reach Closed.
			SpinWait.SpinUntil(() => ws.ReadyState == WebSocketSharp.WebSocketState.Closed, 2000);
			Thread.Sleep(50);	// its OnClose runs right after
		}

		static void SetStatic(string name, object value)
		{
			typeof(NetworkManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
		}

		/// <summary>
		/// Runs one frame per loop with a 2 ms sleep so socket threads can deliver; asserts with
		/// the label once 10 seconds pass.
		/// </summary>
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

		/// <summary>A popup as its prefab holds it: the component, its root object and the given [SerializeField] fields (name, value, ...).</summary>
		static T Popup<T>(params object[] fields) where T : MonoBehaviour
		{
			T ui = new GameObject(typeof(T).Name).AddComponent<T>();
			var root = new GameObject("root");
			root.transform.SetParent(ui.transform);
			Set(ui, "m_objRoot", root);
			// fields is read as name/value pairs, so it needs an even count.
			for (int i = 0; i < fields.Length; i += 2)
				Set(ui, (string)fields[i], fields[i + 1]);
			StandIn.RunFrame();	// Start: the popup closes itself
			return ui;
		}

		static T Ui<T>() where T : Component { return new GameObject(typeof(T).Name).AddComponent<T>(); }

		/// <summary>Creates the player's own guild as the game does: stage reached and the price in hand.</summary>
		int CreateOwnGuild(string name)
		{
			// Clears stages until guild creation is unlocked.
			while (NUserManager.currentStage < NCastleSettings.data.guildCreateStage)
				NUserManager.ClearStage();
			CurrencyAmount price = NRewardSettings.data.priceGuildCreate;
			// Adds exactly the price on top of whatever the purse holds.
			NUserManager.AddMoney(price.type, price.amount);
			return Await(ref NetworkManager.onGuildCreate, () => NetworkManager.ReqGuildCreate(name, 3)).guildID;
		}

		static RecvGuildInfo OwnGuildInfo() { return Await(ref NetworkManager.onGuildInfo, NetworkManager.ReqGuildInfo); }

		/// <summary>Sends a request and runs frames until NetworkManager raises the event of its reply (and match holds).</summary>
		static T Await<T>(ref EventEx.Type<T> reply, Action request, Func<T, bool> match = null) where T : class
		{
			// The handler is added before request runs, so a fast reply cannot be missed.
			T got = null;
			// Replies that fail match are ignored and the wait goes on, for example wave replies
			// from earlier stages.
			EventEx.On<T> on = m => { if (match == null || match(m)) got = m; };
			reply.Add(on);
			request();
			RunUntil(() => got != null, typeof(T).Name);
			reply.Delete(on);
			return got;
		}

		int Sent(string action)
		{
			// Counts log lines whose request part, the text before " -> ", carries the action; a
			// line starting {"action":"auth",...} -> counts once for "auth".
			lock (m_log) return m_log.Count(l => l.Substring(0, l.IndexOf(" -> ")).Contains("\"action\":\"" + action + "\""));
		}

		/// <summary>Another player: one message on its own connection, as the game sends it.</summary>
		JObject Other(string action, string id, object fields = null)
		{
			// The anonymous object's properties become JSON fields, then action and id are added.
			JObject msg = fields == null ? new JObject() : JObject.FromObject(fields);
			msg["action"] = action;
			msg["id"] = id;
			using (var ws = new ClientWebSocket())
			{
				ws.ConnectAsync(new Uri(m_server.Url), CancellationToken.None).Wait();
				ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(msg.ToString(Newtonsoft.Json.Formatting.None))), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
				var buffer = new byte[65536];
				// One reply of up to 64 KiB is read before the connection closes.
				WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
				ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();
				return JObject.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count));
			}
		}

		void OtherPlayer(string id, int wave)
		{
			// The player registers with its id as password and nickname, then uploads its wave.
			Assert.Equal("true", (string)Other("regist", id, new { password = id, nickname = id, picture = 101002 })["result"]);
			Other("wave", id, new { wave });
		}

		[Fact]
		public void LogIn_FirstLogInRegistersThenLogsIn()
		{
			Assert.Equal(1, Sent("regist"));
			Assert.Equal(2, Sent("auth"));	// "user not found", then after the regist
			// After a first registration the nickname is the SDK player id.
			Assert.Equal(ObnenorSDKManager.PlayerID, NetworkManager.userNickname);
			Assert.Equal(101001, (int)NetworkManager.userImage);
		}

		[Fact]
		public void StageClear_UploadsWaveAndGetsRank()
		{
			OtherPlayer("rival", 1000);
			// match keeps waiting until the reply is for the stage just cleared.
			RecvWave got = Await(ref NetworkManager.onWave, NUserManager.ClearStage, m => m.userWave == NUserManager.currentStage);
			// The rival's 1000 waves rank above the new player, who is second.
			Assert.Equal(2, got.userRank);
			Assert.Equal(2, (int)NetworkManager.userRank);
		}

		[Fact]
		public void RankLists_PlayerAndSeason()
		{
			OtherPlayer("top", 500);
			OtherPlayer("second", 300);
			UIRankList list = Popup<UIRankList>();
			RecvRank rank = Await(ref NetworkManager.onRank, () => UIRankList.RequestOpen());	// the own rank's rows
			// Rows run by wave, 500 then 300, with the new player last.
			Assert.Equal(new[] { "top", "second", ObnenorSDKManager.PlayerID }, rank.rankingList.Select(r => r.userID));
			Assert.Equal(3, rank.userRank);
			Assert.False(rank.isTopRanking);

			// The top-ranking request returns the leading rows flagged as top.
			rank = Await(ref NetworkManager.onRank, list.OnClickTopRank);
			Assert.Equal(new[] { 500, 300 }, rank.rankingList.Take(2).Select(r => r.userWave));
			Assert.True(rank.isTopRanking);

			RecvSeasonRank season = Await(ref NetworkManager.onSeasonRank, () => list.OnClickRank((int)RANK_TYPE.SEASON_WAVE));
			Assert.Equal(new[] { 1, 2, 3 }, season.rankingList.Select(r => r.userRanking));
			Assert.Equal("top", season.rankingList[0].userID);
		}

		[Fact]
		public void Profile_InfoAndChangeOfNameAndPicture_BannedWordRefused()
		{
			OtherPlayer("rival", 42);
			// the nickname check reads the localizer's banned-word list (the host gives it localization/BannedWord)
			var go = new GameObject("StringLocalizer");
			go.SetActive(false);
			StringLocalizer localizer = go.AddComponent<StringLocalizer>();
			// Falls back to a one-row table if the resource is absent.
			Set(localizer, "m_textAsset", Resources.Load<TextAsset>("localization/LocalString") ?? new TextAsset("KEY_TEXT,TEXT_KOR,TEXT_ENG,TEXT_CHI_CAN\nOK,OK,OK,OK\n"));
			// The banned word sits in every language column, so it matches whatever column the
			// build reads.
			Set(localizer, "m_textBannedWord", new TextAsset("KEY_TEXT,TEXT_KOR,TEXT_ENG,TEXT_CHI_CAN,TEXT_CHI_BUN\n1,badword,badword,badword,badword\n"));
			go.SetActive(true);

			Text nickname = Ui<Text>();
			UIUserInfo info = Popup<UIUserInfo>("m_txtNickname", nickname);
			UIUserInfo.RequestOpen("rival");
			// The nickname text filling shows the info reply reached the popup.
			RunUntil(() => nickname.text == "rival", "info");
			Assert.True(info.isOpend);

			InputField input = Ui<InputField>();
			UIUserChangeInfo change = Popup<UIUserChangeInfo>("m_inputID", input);
			UIUserChangeInfo.RequestOpen();
			bool refused = false;
			EventEx.On onWrong = () => refused = true;
			UIUserChangeInfo.onWrongNickName.Add(onWrong);
			input.text = "my badword name";
			change.OnClickOk();
			UIUserChangeInfo.onWrongNickName.Delete(onWrong);
			StandIn.RunFrames(5);
			Assert.True(refused);
			// The refusal happens before any request: no change_info reached the server.
			Assert.Equal(0, Sent("change_info"));

			// OnClickIcon is private, so reflection stands in for the icon tap.
			typeof(UIUserChangeInfo).GetMethod("OnClickIcon", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(change, new object[] { 102001 });	// the icon tapped
			input.text = "Hero";
			change.OnClickOk();
			RunUntil(() => NetworkManager.userNickname == "Hero", "change_info");
			Assert.Equal(102001, (int)NetworkManager.userImage);
			Assert.False(change.isOpend);
			// Another player reads the new nickname back from the server.
			Assert.Equal("Hero", (string)Other("info", "rival", new { targetId = ObnenorSDKManager.PlayerID })["nickname"]);
		}

		[Fact]
		public void GuildCreate_PaysGoldPrice_NotEnoughGoldRefused()
		{
			CurrencyAmount price = NRewardSettings.data.priceGuildCreate;
			Assert.Equal(CURRENCY.GOLD, price.type);
			while (NUserManager.currentStage < NCastleSettings.data.guildCreateStage)
				NUserManager.ClearStage();
			// Leaves the purse one short: if the price were 1000 and the purse held 1000, the
			// delta is -1, leaving 999.
			NUserManager.AddMoney(price.type, price.amount - 1 - NUserManager.GetUserMoney(price.type));
			InputField name = Ui<InputField>();
			UIGuildCreate create = Popup<UIGuildCreate>("m_inputName", name);
			UIGuildCreate.RequestOpen();
			name.text = "Knights";
			create.OnClickOk();
			StandIn.RunFrames(5);
			// Too little gold: the request never goes out.
			Assert.Equal(0, Sent("guild_create"));

			NUserManager.AddMoney(price.type, 1);
			create.OnClickOk();
			RunUntil(() => NetworkManager.isGuildMember, "guild_create");
			// With the exact price in hand, creation spends it all.
			Assert.Equal(0, NUserManager.GetUserMoney(price.type));
			Assert.False(create.isOpend);
			Assert.Equal("Knights", OwnGuildInfo().guildName);
		}

		[Fact]
		public void GuildJoin_ListSearchJoinExit_WrongPasswordRefused()
		{
			OtherPlayer("boss", 10);
			OtherPlayer("chief", 10);
			int open = (int)Other("guild_create", "boss", new { name = "Open Hall", picture = 1 })["guildId"];
			int locked = (int)Other("guild_create", "chief", new { name = "Locked Hall", picture = 2 })["guildId"];
			// Only the locked guild gets a password.
			Other("guild_change_info", "chief", new { password = "1234" });

			InputField search = Ui<InputField>();
			UIGuildList guilds = Popup<UIGuildList>("m_inputName", search);
			Assert.Equal(2, Await(ref NetworkManager.onGuildList, () => UIGuildList.RequestOpen()).guilds.Length);
			search.text = "open";
			// The lower-case search still finds "Open Hall", the only match.
			Assert.Equal(open, Await(ref NetworkManager.onGuildList, guilds.OnClickSearch).guilds.Single().guildID);

			// the guild's page (UIGuildListItem.OnClickJoin opens it), and its join button: no password
			UIGuildMember page = Popup<UIGuildMember>("m_txtGuildNotice", Ui<Text>(), "m_inputNotice", Ui<InputField>());
			UIGuildMember.RequestOpen(open);
			// Waits until the page's guild info has arrived before joining.
			RunUntil(() => Get<RecvGuildInfo>(page, "m_guildInfo") != null, "guild_info");
			page.OnClickJoin();
			RunUntil(() => NetworkManager.guildID == open, "guild_join");
			UIDialogYesNo.AskGuildExit(OwnGuildInfo());
			RunUntil(() => !NetworkManager.isGuildMember, "guild_exit");

			ERROR_GUILD_JOIN error = ERROR_GUILD_JOIN.UNKNOWN;
			EventEx.On<ERROR_GUILD_JOIN> onFailed = e => error = e;
			NetworkManager.onGuildJoinFailed.Add(onFailed);
			NetworkManager.ReqGuildJoin(locked, "4321");
			// The wrong password raises PASSWORD_NOT_MATCHED and leaves the player outside.
			RunUntil(() => error == ERROR_GUILD_JOIN.PASSWORD_NOT_MATCHED, "guild_join wrong password");
			NetworkManager.onGuildJoinFailed.Delete(onFailed);
			Assert.False(NetworkManager.isGuildMember);
			NetworkManager.ReqGuildJoin(locked, "1234");
			RunUntil(() => NetworkManager.guildID == locked, "guild_join password");
		}

		[Fact]
		public void GuildMaster_NoticePassword_KickPromoteExit()
		{
			int guild = CreateOwnGuild("Wolves");
			OtherPlayer("member", 10);
			Other("guild_join", "member", new { guildId = guild });

			// notice: the guild page's edit box; password: NetworkManager's own call (no UI sends one)
			Text notice = Ui<Text>();
			InputField edit = Ui<InputField>();
			UIGuildMember page = Popup<UIGuildMember>("m_txtGuildNotice", notice, "m_inputNotice", edit);
			// -1 opens the player's own guild.
			UIGuildMember.RequestOpen(-1);
			RunUntil(() => Get<RecvGuildInfo>(page, "m_guildInfo") != null, "guild_info");
			page.OnClickEditNotice();
			edit.text = "Hunt at dawn";
			page.OnClickChangeNotice();
			RunUntil(() => OwnGuildInfo().guildNotice == "Hunt at dawn", "guild_change_info notice");
			Assert.Equal("4321", Await(ref NetworkManager.onGuildChangeInfo, () => NetworkManager.ReqGuildChangeInfoPW("4321")).guildPassword);

			// a master with members may not leave
			ERROR_GUILD_EXIT exitError = ERROR_GUILD_EXIT.UNKNOWN;
			EventEx.On<ERROR_GUILD_EXIT> onExitFailed = e => exitError = e;
			NetworkManager.onGuildExitFailed.Add(onExitFailed);
			UIDialogYesNo.AskGuildExit(OwnGuildInfo());
			// The handler is removed without running frames, so the refusal must be raised during
			// AskGuildExit itself.
			NetworkManager.onGuildExitFailed.Delete(onExitFailed);
			Assert.Equal(ERROR_GUILD_EXIT.GUILD_MASTER_CANNOT_EXIT_GUILD, exitError);

			UIDialogYesNo.AskGuildKick("member");
			RunUntil(() => OwnGuildInfo().guildMembers.Length == 1, "guild_kick");
			// After the kick, the guild's new password keeps the member out until it is given.
			Assert.Equal("false", (string)Other("guild_join", "member", new { guildId = guild })["result"]);
			Other("guild_join", "member", new { guildId = guild, password = "4321" });
			UIDialogYesNo.AskGuildPromote("member");
			RunUntil(() => OwnGuildInfo().masterUserID == "member", "guild_promote");
			UIDialogYesNo.AskGuildExit(OwnGuildInfo());
			RunUntil(() => !NetworkManager.isGuildMember, "guild_exit");
			// After the promotion and the old master's exit, the member remains master.
			Assert.Equal("member", (string)Other("guild_info", "member")["masterId"]);
		}

		[Fact]
		public void GuildRanksAndAttendance()
		{
			DateTime now = DateTime.Now;
			// Everything set up until the clock moves is dated yesterday on the server.
			m_server.Clock = () => now.AddDays(-1);
			OtherPlayer("rich", 0);
			Other("guild_create", "rich", new { name = "Rich Hall", picture = 4 });
			Other("wave", "rich", new { wave = 900 });
			int guild = CreateOwnGuild("Wolves");
			OtherPlayer("member", 0);
			Other("guild_join", "member", new { guildId = guild });
			Other("guild_attend", "member");	// yesterday
			m_server.Clock = () => now;

			// opening the own guild's page claims the attendance
			UIGuildMember page = Popup<UIGuildMember>("m_txtGuildNotice", Ui<Text>(), "m_inputNotice", Ui<InputField>());
			UIGuildMember.RequestOpen(-1);
			// Two attendances: the member's from yesterday and the game's claim today.
			RunUntil(() => Sent("guild_attend") == 2, "guild_attend");
			StandIn.RunFrames(5);
			lock (m_log) Assert.Contains("\"lastAttendNum\":1", m_log.Last(l => l.Contains("\"action\":\"guild_attend\"")));
			int infos = Sent("guild_info");
			UIGuildMember.RequestOpen(-1);	// a second claim on the same day is not sent
			RunUntil(() => Sent("guild_info") > infos, "guild_info");
			StandIn.RunFrames(5);
			Assert.Equal(2, Sent("guild_attend"));
			// GuildLvTable is encrypted (not shipped): no guild level, so the gold (5000 + (lvl-1)*500) * lastAttendNum stays 0

			RecvGuildRank rank = Await(ref NetworkManager.onGuildRank, () => page.OnClickMode((int)UIGuildMember.MODE.RANKING));
			// Rich Hall, whose master uploaded 900 waves, ranks above the player's guild.
			Assert.Equal(2, rank.guildRank);
			Assert.Equal(new[] { "Rich Hall", "Wolves" }, rank.rankingList.Select(r => r.guildName));
			page.OnClickMode((int)UIGuildMember.MODE.SEASON_RANKING);
			// match waits for the top-ranking reply, skipping the season reply sent by switching
			// mode.
			RecvGuildSeasonRank season = Await(ref NetworkManager.onGuildSeasonRank, page.OnClickTopRank, m => m.isTopRanking);
			Assert.Equal(2, season.rankingList.Length);
		}
	}
}
