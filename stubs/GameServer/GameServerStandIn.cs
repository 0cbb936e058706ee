// Stand-in for the game's server (a game's server is not rebuilt): a plain WebSocket server on loopback. It keeps
// players and guilds in memory and answers each action of FenbeTia/NetworkManager.cs with {action, result:"true"} plus
// the keys its Recv* classes read, or {action, result:"false", reason} with the reason text the client tests for.
// It also answers GET /getTime as the time server does. Seasons are weeks (from Monday 00:00 on Clock); a guild's wave is the waves its members gained while in it.
// Built on System.Net's HttpListener/WebSocket: the WebSocketSharp package's own server drops a message that comes
// right after the handshake on .NET (its WebSocket.open calls Delegate.BeginInvoke, which .NET does not support).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public sealed class GameServerStandIn : IDisposable
	{
		const int MAX_GUILD_MEMBER = 20;	// NetworkManager.MAX_GUILD_MEMBER
		const int RANK_AROUND = 10;			// rows above and below one's own in a rank reply without begin/end
		const int GUILD_LIST_COUNT = 50;

		class Player
		{
			public string id, password, nickname;
			public int picture, wave, guildId, joinWave, season, seasonBase;
			public DateTime waveTime, modified;
			public int waveDiff { get { return wave - seasonBase; } }
		}

		class Guild
		{
			public int id, picture, wave, seasonWave, season, lastAttendCount;
			public string name, master, notice = string.Empty, password = string.Empty, skill = string.Empty;
			public List<string> members = new List<string>();
			public DateTime attendDay;
			public HashSet<string> attendToday = new HashSet<string>();
		}

		readonly Dictionary<string, Player> m_players = new Dictionary<string, Player>();
		readonly Dictionary<int, Guild> m_guilds = new Dictionary<int, Guild>();
		readonly object m_lock = new object();
		int m_iNextGuildID = 1;
		HttpListener m_listener;
		readonly ConcurrentDictionary<WebSocket, bool> m_sockets = new ConcurrentDictionary<WebSocket, bool>();

		/// <summary>The server's clock: attendance days and seasons follow it (local time, as the client's day checks).</summary>
		public Func<DateTime> Clock = () => DateTime.Now;
		/// <summary>Told each request and its reply when set.</summary>
		public Action<string> Log;
		public int Port { get; private set; }
		public string Url { get { return "ws://127.0.0.1:" + Port; } }

		/// <param name="port">0 picks a free loopback port</param>
		public GameServerStandIn(int port = 0)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
		}

		public void Start()
		{
			if (m_listener != null)
				return;
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			m_listener.Prefixes.Add("http://localhost:" + Port + "/");
			m_listener.Start();
			Task.Run(() => AcceptLoop(m_listener));
		}

		public void Stop()
		{
			if (m_listener == null)
				return;
			foreach (var ws in m_sockets.Keys)
			{
				try { ws.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "server stopped", CancellationToken.None).Wait(1000); }
				catch (Exception) { }
			}
			SpinWait.SpinUntil(() => m_sockets.IsEmpty, 1000);	// the clients' close replies end their Serve loops
			foreach (var ws in m_sockets.Keys)
				ws.Abort();
			m_listener.Close();
			m_listener = null;
		}

		public void Dispose() { Stop(); }

		async Task AcceptLoop(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }	// stopped
				if (context.Request.IsWebSocketRequest)
				{
					_ = Serve(context);
				}
				else if (context.Request.Url.AbsolutePath == "/getTime")
				{
					// the publisher's time server (ObvaTro/JSONNetTypes.cs SyletoTimeServer): the current UTC time
					byte[] body = Encoding.UTF8.GetBytes("{\"currentDateTime\":\"" + Clock().ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ") + "\"}");
					context.Response.ContentType = "application/json";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
				else
				{
					context.Response.StatusCode = 400;
					context.Response.Close();
				}
			}
		}

		/// <summary>One connection: each text message gets its reply, in order.</summary>
		async Task Serve(HttpListenerContext context)
		{
			WebSocket ws = (await context.AcceptWebSocketAsync(null)).WebSocket;
			m_sockets[ws] = true;
			var buffer = new byte[8192];
			var message = new MemoryStream();
			try
			{
				while (ws.State == WebSocketState.Open)
				{
					WebSocketReceiveResult received = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
					if (received.MessageType == WebSocketMessageType.Close)
					{
						if (ws.State == WebSocketState.CloseReceived)
							await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
						break;
					}
					message.Write(buffer, 0, received.Count);
					if (!received.EndOfMessage)
						continue;
					string text = Encoding.UTF8.GetString(message.ToArray());
					message.SetLength(0);
					if (received.MessageType == WebSocketMessageType.Text)
						await ws.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(Handle(text))), WebSocketMessageType.Text, true, CancellationToken.None);
				}
			}
			catch (WebSocketException) { }		// the client went away
			catch (ObjectDisposedException) { }	// Stop
			catch (OperationCanceledException) { }
			finally
			{
				bool removed;
				m_sockets.TryRemove(ws, out removed);
				ws.Dispose();
			}
		}

		string Handle(string json)
		{
			JObject reply;
			lock (m_lock)
			{
				try
				{
					JObject req = JObject.Parse(json);
					reply = Answer((string)req["action"] ?? string.Empty, req);
				}
				catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
				{
					reply = Fail(string.Empty, "bad request");	// not JSON, or a key of the wrong type
				}
			}
			if (Log != null)
				Log(json + " -> " + reply.ToString(Formatting.None));
			return reply.ToString(Formatting.None);
		}

		static JObject Ok(string action) { return new JObject { ["action"] = action, ["result"] = "true" }; }
		static JObject Fail(string action, string reason) { return new JObject { ["action"] = action, ["result"] = "false", ["reason"] = reason }; }

		/// <summary>Why an action on one's own guild (by its master, with masterOnly) is refused, or null.</summary>
		static string GuildRefusal(Player me, Guild guild, bool masterOnly)
		{
			if (me.guildId == 0) return "not guild member";
			if (guild == null) return "no such guild";
			return masterOnly && guild.master != me.id ? "not guild master" : null;
		}

		int CurrentSeason() { return (int)Math.Floor((Clock().Date - new DateTime(2024, 1, 1)).TotalDays / 7); }	// 2024-01-01 is a Monday

		JObject Answer(string action, JObject req)
		{
			DateTime now = Clock();
			int season = CurrentSeason();
			foreach (var p in m_players.Values)
				if (p.season != season) { p.season = season; p.seasonBase = p.wave; }
			foreach (var g in m_guilds.Values)
				if (g.season != season) { g.season = season; g.seasonWave = 0; }

			string id = (string)req["id"] ?? string.Empty;
			Player me;
			m_players.TryGetValue(id, out me);

			if (action == "regist")
			{
				string nickname = (string)req["nickname"] ?? id;
				if (id.Length == 0)
					return Fail(action, "invalid id");
				if (me != null)
					return Fail(action, "already registered");
				if (NicknameTaken(nickname, id))
					return Fail(action, "duplicate nickname");
				m_players[id] = new Player { id = id, password = (string)req["password"] ?? string.Empty, nickname = nickname,
					picture = (int?)req["picture"] ?? 0, season = season, waveTime = now, modified = now };
				return Ok(action);
			}
			if (me == null)
				return Fail(action, "user not found");	// auth: the client registers on a reason ending "not found"
			me.modified = now;

			Guild guild;
			m_guilds.TryGetValue(me.guildId, out guild);
			JObject r = Ok(action);
			switch (action)
			{
				case "auth":
					if (((string)req["password"] ?? string.Empty) != me.password)
						return Fail(action, "password not matched");
					UserFields(r, me);
					return r;

				case "info":
					{
						Player target;
						if (!m_players.TryGetValue((string)req["targetId"] ?? string.Empty, out target))
							return Fail(action, "target not found");
						r["targetId"] = target.id;
						UserFields(r, target);
						return r;
					}

				case "wave":
					{
						int wave = (int?)req["wave"] ?? 0;
						if (wave > me.wave)
						{
							if (guild != null)
							{
								guild.wave += wave - me.wave;
								guild.seasonWave += wave - me.wave;
							}
							me.wave = wave;
							me.waveTime = now;
						}
						r["wave"] = me.wave;
						r["rank"] = PlayerRank(false, me);
						r["wave_diff"] = me.waveDiff;
						r["seasonRank"] = PlayerRank(true, me);
						return r;
					}

				case "rank":
				case "season_rank":
					{
						bool bSeason = action == "season_rank";
						var sorted = SortedPlayers(bSeason);
						int index = sorted.IndexOf(me);
						RankRows(r, req, sorted, index, (p, i) => new JObject {
							[bSeason ? "waveDiff" : "wave"] = bSeason ? p.waveDiff : p.wave,
							["ranking"] = i, ["picture"] = p.picture, ["id"] = p.id, ["nickname"] = p.nickname });
						if (req["begin"] == null)	// one's own view; a begin/end reply leaves these out (isTopRanking)
						{
							r[bSeason ? "waveDiff" : "wave"] = bSeason ? me.waveDiff : me.wave;
							r["rank"] = index + 1;
						}
						return r;
					}

				case "change_info":
					{
						string nickname = (string)req["nickname"] ?? me.nickname;
						if (nickname.Trim().Length == 0)
							return Fail(action, "invalid nickname");
						if (NicknameTaken(nickname, me.id))
							return Fail(action, "duplicate nickname");
						me.nickname = nickname;
						me.picture = (int?)req["picture"] ?? me.picture;
						return r;
					}

				case "guild_list":
					{
						string name = (string)req["name"] ?? string.Empty;
						var list = new JArray();
						foreach (var g in SortedGuilds(false).Where(g => g.name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0).Take(GUILD_LIST_COUNT))
							list.Add(new JObject { ["guildId"] = g.id, ["name"] = g.name, ["picture"] = g.picture, ["wave"] = g.wave, ["count"] = g.members.Count });
						r["guildList"] = list;
						return r;
					}

				case "guild_create":
					{
						string name = ((string)req["name"] ?? string.Empty).Trim();
						if (guild != null)
							return Fail(action, "already in guild");
						if (name.Length == 0)
							return Fail(action, "invalid guild name");
						if (m_guilds.Values.Any(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase)))
							return Fail(action, "duplicate guild name");
						guild = new Guild { id = m_iNextGuildID++, name = name, picture = (int?)req["picture"] ?? 0, master = me.id, season = season };
						m_guilds[guild.id] = guild;
						Join(guild, me);
						r["guildId"] = guild.id;
						return r;
					}

				case "guild_info":
					{
						int guildId = (int?)req["targetId"] ?? me.guildId;
						if (req["targetId"] == null && guild == null)
							return WithGuildId(Fail(action, "not guild member"), 0);
						Guild target;
						if (!m_guilds.TryGetValue(guildId, out target))
							return WithGuildId(Fail(action, "no such guild"), guildId);
						WithGuildId(r, target.id);
						r["name"] = target.name;
						r["masterId"] = target.master;
						r["notice"] = target.notice;
						r["picture"] = target.picture;
						r["wave"] = target.wave;
						r["rank"] = SortedGuilds(false).IndexOf(target) + 1;
						r["seasonRank"] = SortedGuilds(true).IndexOf(target) + 1;
						r["seasonWave"] = target.seasonWave;
						var members = new JArray();
						foreach (var p in target.members.Select(m => m_players[m]).OrderBy(p => p.id == target.master ? 0 : 1))
							members.Add(new JObject { ["id"] = p.id, ["nickname"] = p.nickname, ["picture"] = p.picture, ["wave"] = p.wave - p.joinWave });
						r["members"] = members;
						r["password"] = target.master == me.id ? target.password : string.Empty;
						r["skill"] = target.skill;
						return r;
					}

				case "guild_join":
					{
						Guild target;
						if (guild != null)
							return Fail(action, "already in guild");
						if (!m_guilds.TryGetValue((int?)req["guildId"] ?? 0, out target))
							return Fail(action, "no such guild");
						if (target.password.Length > 0 && (string)req["password"] != target.password)
							return Fail(action, "password not matched");
						if (target.members.Count >= MAX_GUILD_MEMBER)
							return Fail(action, "guild member full");
						Join(target, me);
						r["guildId"] = target.id;
						return r;
					}

				case "guild_exit":
					if (GuildRefusal(me, guild, false) != null)
						return Fail(action, GuildRefusal(me, guild, false));
					if (guild.master == me.id && guild.members.Count > 1)
						return Fail(action, "guild master cannot exit guild");
					Leave(guild, me);
					return r;

				case "guild_promote":
				case "guild_kick":
					{
						string targetId = (string)req["targetId"] ?? string.Empty;
						Player target;
						m_players.TryGetValue(targetId, out target);
						if (GuildRefusal(me, guild, true) != null)
							return Fail(action, GuildRefusal(me, guild, true));
						if (target == null || target.guildId == 0)
							return Fail(action, "target not guild member");
						if (target.guildId != guild.id)
							return Fail(action, "target not same guild member");
						if (target == me)
							return Fail(action, "target is guild master");
						if (action == "guild_promote")
							guild.master = target.id;	// the master's place is handed over
						else
							Leave(guild, target);
						r["targetId"] = target.id;
						return r;
					}

				case "guild_change_info":
					{
						if (GuildRefusal(me, guild, true) != null)
							return Fail(action, GuildRefusal(me, guild, true));
						bool bChanged = false;
						if (req["password"] != null && (string)req["password"] != guild.password) { guild.password = (string)req["password"] ?? string.Empty; bChanged = true; }
						if (req["notice"] != null && (string)req["notice"] != guild.notice) { guild.notice = (string)req["notice"] ?? string.Empty; bChanged = true; }
						if (req["skill"] != null && (string)req["skill"] != guild.skill) { guild.skill = (string)req["skill"] ?? string.Empty; bChanged = true; }
						if (!bChanged)
							return Fail(action, "no update");
						r["password"] = guild.password;
						r["notice"] = guild.notice;
						r["skill"] = guild.skill;
						return r;
					}

				case "guild_rank":
				case "guild_season_rank":
					{
						bool bSeason = action == "guild_season_rank";
						bool bOwn = req["begin"] == null;
						if (bOwn && guild == null)
							return Fail(action, "not guild member");
						var sorted = SortedGuilds(bSeason);
						int index = guild == null ? -1 : sorted.IndexOf(guild);
						RankRows(r, req, sorted, index, (g, i) => new JObject {
							["guildId"] = g.id, ["name"] = g.name, ["wave"] = bSeason ? g.seasonWave : g.wave, ["ranking"] = i, ["picture"] = g.picture });
						if (bOwn)
						{
							r["wave"] = bSeason ? guild.seasonWave : guild.wave;
							r["rank"] = index + 1;
						}
						return r;
					}

				case "guild_attend":
					{
						if (GuildRefusal(me, guild, false) != null)
							return Fail(action, GuildRefusal(me, guild, false));
						DateTime today = now.Date;
						if (guild.attendDay != today)
						{
							// lastAttendNum: how many members attended on the day before
							guild.lastAttendCount = guild.attendDay == today.AddDays(-1) ? guild.attendToday.Count : 0;
							guild.attendToday.Clear();
							guild.attendDay = today;
						}
						if (!guild.attendToday.Add(me.id))
							return Fail(action, "already attended today");
						r["guildId"] = guild.id;
						r["wave"] = guild.wave;
						r["lastAttendNum"] = guild.lastAttendCount;
						return r;
					}
			}
			return Fail(action, "unknown action");
		}

		static JObject WithGuildId(JObject r, int guildId) { r["guildId"] = guildId; return r; }

		bool NicknameTaken(string nickname, string exceptID)
		{
			return m_players.Values.Any(p => p.id != exceptID && string.Equals(p.nickname, nickname, StringComparison.OrdinalIgnoreCase));
		}

		void UserFields(JObject r, Player p)
		{
			r["picture"] = p.picture;
			r["guildId"] = p.guildId;
			r["nickname"] = p.nickname;
			r["modified"] = p.modified.ToString("o");
			r["wave"] = p.wave;
			r["rank"] = PlayerRank(false, p);
			r["seasonRank"] = PlayerRank(true, p);
			r["wave_diff"] = p.waveDiff;
		}

		List<Player> SortedPlayers(bool bSeason)
		{
			return m_players.Values.OrderByDescending(p => bSeason ? p.waveDiff : p.wave).ThenBy(p => p.waveTime).ThenBy(p => p.id, StringComparer.Ordinal).ToList();
		}

		int PlayerRank(bool bSeason, Player p) { return SortedPlayers(bSeason).IndexOf(p) + 1; }

		List<Guild> SortedGuilds(bool bSeason)
		{
			return m_guilds.Values.OrderByDescending(g => bSeason ? g.seasonWave : g.wave).ThenBy(g => g.id).ToList();
		}

		/// <summary>Rows begin..end (1-based) of a begin/end request, else the rows around index.</summary>
		static void RankRows<T>(JObject r, JObject req, List<T> sorted, int index, Func<T, int, JObject> row)
		{
			int begin = req["begin"] != null ? Math.Max(1, (int)req["begin"]) : Math.Max(1, index + 1 - RANK_AROUND);
			int end = Math.Min(sorted.Count, req["begin"] != null ? ((int?)req["end"] ?? begin) : index + 1 + RANK_AROUND);
			var rows = new JArray();
			for (int i = begin; i <= end; i++)
				rows.Add(row(sorted[i - 1], i));
			r["rankings"] = rows;
			r["begin"] = begin;
			r["end"] = end;
		}

		void Join(Guild g, Player p)
		{
			g.members.Add(p.id);
			p.guildId = g.id;
			p.joinWave = p.wave;
		}

		void Leave(Guild g, Player p)
		{
			g.members.Remove(p.id);
			p.guildId = 0;
			if (g.members.Count == 0)
				m_guilds.Remove(g.id);	// the last member's exit closes the guild
		}
	}
}
